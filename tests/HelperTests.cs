/*
 * Checks the app's standalone helpers. These are thousand separators under two cultures,
 * Unix-millisecond time and duration text, and MD5 hashing with its PlayerPrefs cache. The tests
 * also cover JSONHelper's conversions and the certificate verifier, which is reached by type name
 * from the _HTTP assembly.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Tls;
using UnityEngine;
using Xunit;

public class HelperTests
{
	[Fact]
	public void TextHelper_ThousandSeparators()
	{
		Assert.Equal("1,234,567", TextHelper.AddThousandSeparator("1234567"));
		Assert.Equal("999", TextHelper.AddThousandSeparator("999"));
		Assert.Equal("-1,000", TextHelper.AddThousandSeparator("-1000"));
		Assert.Equal("1234567", TextHelper.RemoveThousandSeparator("1,234,567"));
		// Only whole numbers are accepted, so a decimal point throws FormatException.
		Assert.Throws<FormatException>(() => TextHelper.AddThousandSeparator("12.5"));
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // "1.234.567"
		// Adding and removing both follow the current culture, so the round trip still gives back
		// the plain digits.
		Assert.Equal("1234567", TextHelper.RemoveThousandSeparator(TextHelper.AddThousandSeparator("1234567")));
		CultureInfo.CurrentCulture = culture;
	}

	[Fact]
	public void TimeHelper_NowInUnixMillisecondsAndDurations()
	{
		long before = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		long now = TimeHelper.Now();
		// The helper's time must fall between two readings of the UTC clock, with 1 ms of slack.
		Assert.InRange(now, before, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + 1);
		// For example, 90061 s is 86400 + 3661, one day plus 1:01:01.
		var cases = new (int seconds, string text)[] { (61, "1:01"), (3661, "1:01:01"), (90061, "1d 01:01:01") };
		foreach (var (seconds, text) in cases)
			Assert.Equal(text, TimeHelper.SecondToString(seconds));
	}

	[Fact]
	public void MD5Helper_StringFileAndCacheByNameAndLength()
	{
		Kit.Boot();
		const string abc = "900150983cd24fb0d6963f7d28e17f72", xyz = "d16fb36f0911f878998c136191af705e";
		Assert.Equal(abc, MD5Helper.GetMD5FromString("abc"));
		Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", MD5Helper.GetMD5FromString(""));

		string file = Path.Combine(Application.persistentDataPath, "a.ogg");
		File.WriteAllText(file, "abc");
		Assert.Equal(abc, MD5Helper.GetMD5FromFile(file));
		// The cache key is MD5CACHE_, then the directory, a slash and the file name, then the
		// length in bytes (3), then the last write time in UTC ticks.
		Assert.Equal(abc, PlayerPrefs.GetString("MD5CACHE_" + Path.GetDirectoryName(file) + "/a.ogg_3_" + File.GetLastWriteTimeUtc(file).Ticks));
		// Same name and length: new content, or another folder's file, gets its own hash.
		System.Threading.Thread.Sleep(20); // a later write, past the file system's clock step
		File.WriteAllText(file, "xyz");
		Assert.Equal(xyz, MD5Helper.GetMD5FromFile(file));
		string other = Path.Combine(Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "b")).FullName, "a.ogg");
		File.WriteAllText(other, "abc");
		Assert.Equal(abc, MD5Helper.GetMD5FromFile(other));
		Assert.Equal(xyz, MD5Helper.GetMD5FromFile(file, false));
		File.WriteAllText(file, "abcd");
		// A longer content changes the length part of the key, so a fresh hash is computed.
		Assert.Equal("e2fc714c4727ee9395f324cd2e7f331f", MD5Helper.GetMD5FromFile(file));
	}

	[Fact]
	public void JSONHelper_ReadsNumbersStringsAndBools()
	{
		JSONObject o = new JSONObject("""
			{"n": 12, "s": "34", "x": "4x", "t": true, "big": 5000000000, "fl": 1.5, "fs": "2.25", "zero": 0, "one": "1",
			 "word": "true", "doc": "{\"a\": 7}"}
			""");
		Assert.Equal(12, JSONHelper.i(o["n"]));
		Assert.Equal(34, JSONHelper.i(o["s"]));
		// A bool read as an int gives 0, not 1.
		Assert.Equal(0, JSONHelper.i(o["t"]));
		Assert.Throws<FormatException>(() => JSONHelper.i(o["x"]));
		// A missing key throws NullReferenceException rather than giving a default.
		Assert.Throws<NullReferenceException>(() => JSONHelper.i(o["missing"]));
		Assert.Equal(5000000000L, JSONHelper.l(o["big"]));
		// The long reader accepts values past int range and numeric strings.
		Assert.Equal(34L, JSONHelper.l(o["s"]));
		Assert.Equal(1.5f, JSONHelper.f(o["fl"]));
		Assert.Equal(2.25f, JSONHelper.f(o["fs"]));
		Assert.Equal(0f, JSONHelper.f(o["t"]));
		Assert.Equal("34", JSONHelper.s(o["s"]));
		Assert.Null(JSONHelper.s(o["missing"]));
		// The string reader gives null for a JSON number instead of its text.
		Assert.Null(JSONHelper.s(o["n"]));
		Assert.True(JSONHelper.b(o["t"]) && JSONHelper.b(o["n"]) && JSONHelper.b(o["one"]));
		Assert.False(JSONHelper.b(o["zero"]));
		// Besides true, a nonzero number and the string "1" count as true. The string "true"
		// throws.
		Assert.Throws<FormatException>(() => JSONHelper.b(o["word"]));
		// fromString parses JSON held inside a string value.
		Assert.Equal(7, JSONHelper.i(JSONHelper.fromString(o["doc"])["a"]));
	}

	/// <summary>
	/// Converts a .NET certificate to the BouncyCastle structure the verifier takes, through its
	/// DER bytes.
	/// </summary>
	static X509CertificateStructure Der(X509Certificate2 cert) => X509CertificateStructure.GetInstance(cert.RawData);

	[Fact]
	public void Certificate_UntrustedChainOrMissingInputRejected()
	{
		ICertificateVerifyer verifyer = (ICertificateVerifyer)Activator.CreateInstance(typeof(_HTTP).Assembly.GetType("CertificateVerifyerHelper"));
		DateTimeOffset now = DateTimeOffset.UtcNow;
		using ECDsa caKey = ECDsa.Create(ECCurve.NamedCurves.nistP256), leafKey = ECDsa.Create(ECCurve.NamedCurves.nistP256);
		CertificateRequest caRequest = new CertificateRequest("CN=Test Root", caKey, HashAlgorithmName.SHA256);
		// The root is marked as a CA so that the leaf can be signed by it.
		caRequest.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
		using X509Certificate2 ca = caRequest.CreateSelfSigned(now.AddDays(-1), now.AddDays(1));
		CertificateRequest leafRequest = new CertificateRequest("CN=localhost", leafKey, HashAlgorithmName.SHA256);
		SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
		names.AddDnsName("localhost");
		leafRequest.CertificateExtensions.Add(names.Build());
		using X509Certificate2 leaf = leafRequest.Create(ca, now.AddDays(-1), now.AddDays(1), new byte[] { 1, 2, 3, 4 });

		// The name matches but the root is not trusted by the system, so the chain does not build.
		Uri host = new Uri("https://localhost:8443/api/");
		Assert.False(verifyer.IsValid(host, new[] { Der(leaf), Der(ca) }));
		// A leaf alone fails, and so do a null host, a null chain and an empty chain.
		Assert.False(verifyer.IsValid(host, new[] { Der(leaf) }));
		Assert.False(verifyer.IsValid(null, new[] { Der(leaf), Der(ca) }));
		Assert.False(verifyer.IsValid(host, null));
		Assert.False(verifyer.IsValid(host, new X509CertificateStructure[0]));
	}

	// A chain that builds needs a root in the system trust store, which a test must not change, so the
	// host rule is reached by reflection.
	[Theory]
	[InlineData("Game.Example.com", "game.example.COM", true)]
	[InlineData("a.example.com", "*.example.com", true)]
	[InlineData("a.b.example.com", "*.example.com", false)]
	[InlineData(".example.com", "*.example.com", false)]
	[InlineData("example.com", "example.com.evil", false)]
	[InlineData("example.com", null, false)]
	public void Certificate_HostMatchesOneLabelWildcard(string host, string certName, bool matches)
	{
		// HostMatches is non-public and static, so it is invoked by reflection with a null target.
		MethodInfo hostMatches = typeof(_HTTP).Assembly.GetType("CertificateVerifyerHelper").GetMethod("HostMatches", BindingFlags.NonPublic | BindingFlags.Static);
		// The cases show matching ignores case and a wildcard covers exactly one non-empty label.
		// A name that only starts with the host does not match, and a null name never does.
		Assert.Equal(matches, hostMatches.Invoke(null, new object[] { host, certName }));
	}
}
