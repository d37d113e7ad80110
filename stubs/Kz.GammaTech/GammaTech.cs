// Stand-in for Kz.GammaTech (Cms.GostCMS, X509.X509Certificate, Security.Certificates.CertificateExpiredException): CMS SignedData and PKCS#12 over BouncyCastle, RSA keys.
using System;
using System.IO;
using System.Linq;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509.Store;

namespace Kz.GammaTech.X509
{
	public class X509Certificate : Org.BouncyCastle.X509.X509Certificate
	{
		public X509Certificate(Org.BouncyCastle.X509.X509Certificate c) : base(c.CertificateStructure) { }
		public new X509Name SubjectDN { get { return new X509Name(base.SubjectDN); } }
	}

	public class X509Name : Org.BouncyCastle.Asn1.X509.X509Name
	{
		public X509Name(Org.BouncyCastle.Asn1.X509.X509Name n) : base(Org.BouncyCastle.Asn1.Asn1Sequence.GetInstance(n.ToAsn1Object())) { }
		public System.Collections.IList GetValues() { return GetValueList(); }
	}
}

namespace Kz.GammaTech.Security.Certificates
{
	[Serializable]
	public class CertificateExpiredException : Exception
	{
		public CertificateExpiredException(string message) : base(message) { }
	}
}

namespace Kz.GammaTech.Cms
{
	using Kz.GammaTech.X509;
	using Kz.GammaTech.Security.Certificates;

	public class GostCMS
	{
		public byte[] input, output;
		public Stream pkcs12;
		public string password;
		public X509Certificate SignerCertificate { get; private set; }
		public byte[] Content { get; private set; }

		// Signs input with the PKCS#12 key into an attached SignedData carrying the signer's certificate.
		public void GenerateCMS()
		{
			var store = new Pkcs12Store(pkcs12, password.ToCharArray());
			var alias = store.Aliases.Cast<string>().First(store.IsKeyEntry);
			var cert = store.GetCertificate(alias).Certificate;
			var gen = new CmsSignedDataGenerator();
			gen.AddSigner(store.GetKey(alias).Key, cert, CmsSignedGenerator.DigestSha256);
			gen.AddCertificates(X509StoreFactory.Create("Certificate/Collection", new X509CollectionStoreParameters(new[] { cert })));
			output = gen.Generate(new CmsProcessableByteArray(input), true).GetEncoded();
		}

		// Verifies the attached signature of input; sets SignerCertificate, then Content.
		public void VerifyCMS()
		{
			var cms = new CmsSignedData(input);
			var signer = cms.GetSignerInfos().GetSigners().Cast<SignerInformation>().Single();
			var found = cms.GetCertificates("Collection").GetMatches(signer.SignerID).Cast<Org.BouncyCastle.X509.X509Certificate>().First();
			SignerCertificate = new X509Certificate(found);
			if (SignerCertificate.NotAfter < DateTime.UtcNow)
				throw new CertificateExpiredException("Срок действия сертификата истек " + SignerCertificate.NotAfter);
			if (!signer.Verify(found.GetPublicKey()))
				throw new CmsException("Подпись не верна");
			Content = (byte[])cms.SignedContent.GetContent();
		}
	}
}
