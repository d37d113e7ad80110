/*
 * Exercises CryptoLib's file signing and certificate reading against throwaway PKCS#12 files.
 * TestKeys.Make writes a fresh RSA key and a certificate signed by that same key to a temp file
 * under one shared password. Each test makes its own file, so no two tests share key material. The
 * checks cover the SignFile/UnsignFile round trip, refusal of altered signed bytes, the digits
 * CheckCMS takes from the subject, and the exceptions GetCMSCertificate raises for a bad password
 * or an expired certificate.
 */
using System;
using System.IO;
using System.Text;
using CryptoTools;
using CryptoTools.Exceptions;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

namespace Tests
{
	// Makes a PKCS#12 file (RSA key + self-signed certificate) for the signing tests.
	public static class TestKeys
	{
		public const string Password = "secret";
		public static string Make(string subject, DateTime from, DateTime to)
		{
			var gen = new RsaKeyPairGenerator();
			gen.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
			var keys = gen.GenerateKeyPair();
			var cg = new X509V3CertificateGenerator();
			cg.SetSerialNumber(BigInteger.One);
			// Issuer and subject are the same name, and the certificate is signed below with its
			// own private key, so it is self-signed.
			cg.SetIssuerDN(new X509Name(subject));
			cg.SetSubjectDN(new X509Name(subject));
			cg.SetNotBefore(from);
			cg.SetNotAfter(to);
			cg.SetPublicKey(keys.Public);
			var cert = cg.Generate(new Asn1SignatureFactory("SHA256WITHRSA", keys.Private));
			var store = new Pkcs12StoreBuilder().Build();
			// The key is stored under the alias "key" with a chain holding just this certificate.
			store.SetKeyEntry("key", new AsymmetricKeyEntry(keys.Private), new[] { new X509CertificateEntry(cert) });
			// A new GUID per call keeps the files of different tests apart.
			var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".p12");
			using (var fs = File.Create(path)) store.Save(fs, Password.ToCharArray(), new SecureRandom());
			return path;
		}
		/// <summary>
		/// Validity runs from a day ago to a year ahead, so the certificate is current when the
		/// test runs. SERIALNUMBER carries BIN plus the 12 digits that CheckCMS_gives_BIN_digits
		/// expects back.
		/// </summary>
		public static string Valid() { return Make("CN=Test Org, SERIALNUMBER=BIN123456789012", DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddYears(1)); }
	}

	public class CryptoToolsTests
	{
		static string Temp(string content)
		{
			var p = Path.GetTempFileName();
			File.WriteAllText(p, content);
			return p;
		}

		[Fact]
		public void SignFile_then_UnsignFile_gives_content_and_signer()
		{
			string key = TestKeys.Valid(), src = Temp("уведомление"), signed = Path.GetTempFileName(), plain = Path.GetTempFileName();
			CryptoLib.SignFile(signed, src, key, TestKeys.Password);
			var cert = CryptoLib.UnsignFile(signed, plain);
			Assert.Equal("уведомление", File.ReadAllText(plain));
			Assert.Contains("CN=Test Org", cert.SubjectDN.ToString());
		}

		[Fact]
		public void UnsignFile_rejects_changed_content()
		{
			string signed = Path.GetTempFileName();
			CryptoLib.SignFile(signed, Temp("AAAAAAAAAAAAAAAA"), TestKeys.Valid(), TestKeys.Password);
			var bytes = File.ReadAllBytes(signed);
			// Reading the bytes as ASCII keeps one char per byte, so the index of "AAAA" is also
			// its byte offset. The search only succeeds because the signed file keeps the content
			// readable inside it.
			var i = Encoding.ASCII.GetString(bytes).IndexOf("AAAA");
			bytes[i] = (byte)'B';
			File.WriteAllBytes(signed, bytes);
			Assert.ThrowsAny<Exception>(() => CryptoLib.UnsignFile(signed, Path.GetTempFileName()));
		}

		[Fact]
		public void CheckCMS_gives_BIN_digits()
		{
			Assert.Equal("123456789012", CryptoLib.CheckCMS(TestKeys.Valid(), TestKeys.Password));
		}

		[Fact]
		public void GetCMSCertificate_wrong_password_is_CannotReadEDSFile()
		{
			Assert.Throws<CannotReadEDSFileException>(() => CryptoLib.GetCMSCertificate(TestKeys.Valid(), "wrong"));
		}

		[Fact]
		public void GetCMSCertificate_expired_is_CertificateNotValidNow()
		{
			var key = TestKeys.Make("CN=Old, SERIALNUMBER=BIN123456789012", DateTime.UtcNow.AddYears(-2), DateTime.UtcNow.AddYears(-1));
			var ex = Assert.Throws<CertificateNotValidNowException>(() => CryptoLib.GetCMSCertificate(key, TestKeys.Password));
			Assert.Contains(" по ", ex.Message);
		}

		[Fact]
		public void CheckCMS_without_BIN_value_throws()
		{
			// Both attributes break the form the valid key uses: the CN has eight digits after BIN
			// and SERIALNUMBER has thirteen. Assert.Throws needs the exact type Exception, so a
			// subclass would fail the test.
			var key = TestKeys.Make("CN=BIN12345, SERIALNUMBER=BIN1234567890123", DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddYears(1));
			Assert.Throws<Exception>(() => CryptoLib.CheckCMS(key, TestKeys.Password));
		}
	}
}
