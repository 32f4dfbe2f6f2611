// Stand-in for the certificate verifyer interface of BestHTTP's bundled BouncyCastle TLS (gone from BouncyCastle 2.x).
using System;
using Org.BouncyCastle.Asn1.X509;

namespace Org.BouncyCastle.Crypto.Tls
{
	public interface ICertificateVerifyer
	{
		/// <summary>certs holds the server's chain, its own certificate first; false rejects the connection.</summary>
		bool IsValid(Uri serverUri, X509CertificateStructure[] certs);
	}
}
