/*
 * Accepts a TLS server's certificate list only when X509Chain can build a chain from it and one of
 * the leaf's DNS names matches the requested host. The first entry is the server certificate; the
 * rest only feed the chain's extra store. Host names are compared without regard to case, and a
 * leading "*." label stands for one label.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Tls;

internal class CertificateVerifyerHelper : ICertificateVerifyer
{
	public bool IsValid(Uri serverUri, X509CertificateStructure[] certs)
	{
		if (serverUri == null || certs == null || certs.Length == 0)
		{
			return false;
		}

		X509Certificate2 serverCert = new X509Certificate2(certs[0].GetDerEncoded());
		X509Chain chain = new X509Chain();
		chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
		for (int i = 1; i < certs.Length; i++)
		{
			chain.ChainPolicy.ExtraStore.Add(new X509Certificate2(certs[i].GetDerEncoded()));
		}

		if (!chain.Build(serverCert))
		{
			return false;
		}

		// The host is accepted when it matches any DNS name of the certificate.
		foreach (var extension in serverCert.Extensions)
		{
			if (extension is X509SubjectAlternativeNameExtension names && names.EnumerateDnsNames().Any(name => HostMatches(serverUri.Host, name)))
			{
				return true;
			}
		}
		// The subject's DNS name is checked only when no subject alternative name matched.
		return HostMatches(serverUri.Host, serverCert.GetNameInfo(X509NameType.DnsName, false));
	}

	private static bool HostMatches(string host, string certName)
	{
		if (string.IsNullOrEmpty(certName))
		{
			return false;
		}

		if (certName.StartsWith("*."))
		{
			int dot = host.IndexOf('.');
			// The wildcard covers just the first label: host x.b.c against *.b.c compares b.c with
			// b.c and matches, while b.c against *.b.c compares c with b.c and fails. A host with
			// no dot, or one starting with a dot, never matches.
			return dot > 0 && string.Equals(host.Substring(dot + 1), certName.Substring(2), StringComparison.OrdinalIgnoreCase);
		}

		return string.Equals(host, certName, StringComparison.OrdinalIgnoreCase);
	}
}
