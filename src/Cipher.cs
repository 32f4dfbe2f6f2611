using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encrypts the stored access token: AES-GCM with a key fixed in code, stored as Base64 of
/// nonce + tag + ciphertext.
/// </summary>
public static class Cipher
{
	private const int NonceSize = 12;
	private const int TagSize = 16;
	private static readonly byte[] key = Encoding.UTF8.GetBytes("rhythm-token-key-0123456789abcde");

	public static string Encrypt(string plain)
	{
		byte[] text = Encoding.UTF8.GetBytes(plain);
		byte[] data = new byte[NonceSize + TagSize + text.Length];
		RandomNumberGenerator.Fill(data.AsSpan(0, NonceSize));
		using (AesGcm aes = new AesGcm(key, TagSize)) {
			aes.Encrypt(data.AsSpan(0, NonceSize), text, data.AsSpan(NonceSize + TagSize), data.AsSpan(NonceSize, TagSize));
		}
		return Convert.ToBase64String(data);
	}

	/// <summary>
	/// Throws FormatException for any text that Encrypt did not make, Base64 or not, so a plain
	/// token is never mistaken for an encrypted one.
	/// </summary>
	public static string Decrypt(string encrypted)
	{
		byte[] data = Convert.FromBase64String(encrypted);
		if (data.Length < NonceSize + TagSize) {
			throw new FormatException("Not an encrypted token.");
		}
		byte[] text = new byte[data.Length - NonceSize - TagSize];
		try {
			using (AesGcm aes = new AesGcm(key, TagSize)) {
				aes.Decrypt(data.AsSpan(0, NonceSize), data.AsSpan(NonceSize + TagSize), data.AsSpan(NonceSize, TagSize), text);
			}
		} catch (CryptographicException e) {
			throw new FormatException("Not an encrypted token.", e);
		}
		return Encoding.UTF8.GetString(text);
	}
}
