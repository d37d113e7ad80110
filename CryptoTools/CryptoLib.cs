/*
 * Signs files into GOST CMS messages, strips and verifies signatures, and reads the signer
 * certificate and its BIN from a PKCS#12 key store. Each signing or verifying path builds a
 * GostCMS object and sets its inputs: the input bytes, plus the pkcs12 stream and password when
 * signing. It then calls GenerateCMS or VerifyCMS before reading output, Content or
 * SignerCertificate. Overloads that take paths open the file and hand off to the stream or byte
 * overloads. The certificate lookup signs fixed sample data and verifies the result, so the
 * certificate comes back through the verification path; ExtractBIN then takes the BIN from its
 * subject.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

using CryptoTools.Exceptions;

using Kz.GammaTech.Cms;
using Kz.GammaTech.Security.Certificates;
using Kz.GammaTech.X509;


namespace CryptoTools
{
    public static class CryptoLib
    {
        /// <summary>
        /// Matches a whole value made of the letters BIN followed by exactly 8 or 12 digits; other
        /// lengths or extra surrounding text do not match.
        /// </summary>
        private static readonly Regex _binRegex = new Regex("^BIN(\\d{8}|\\d{12})$");

        /// <summary>
        /// Writes the unsigned content to unsignedFile, replacing any existing file, and returns
        /// the signer certificate found during verification.
        /// </summary>
        public static X509Certificate UnsignFile(String file, string unsignedFile)
        {
            X509Certificate cert;
            var res = UnsignFile(file, out cert);
            File.WriteAllBytes(unsignedFile, res);
            return cert;
        }

        /// <summary>
        /// Обрезает подпись из файла
        /// </summary>
        public static Byte[] UnsignFile(String file, out X509Certificate certificate)
        {
            var cms = new GostCMS();
            cms.input = File.ReadAllBytes(file);
            try
            {
                // Verification must run before SignerCertificate and Content are read. An expired
                // signer is rethrown as CertificateNotValidNowException carrying that certificate,
                // and other failures pass through unchanged.
                cms.VerifyCMS();
            }
            catch (CertificateExpiredException x)
            {
                throw new CertificateNotValidNowException(cms.SignerCertificate, x);
            }

            certificate = cms.SignerCertificate;
            return cms.Content;
        }

        /// <summary>
        /// Подписывает файл сертификатом
        /// </summary>
        public static void SignFile(string destFile, string sourceFile, Stream cert, String certificatePassword)
        {
            File.WriteAllBytes(destFile, SignFile(sourceFile, cert, certificatePassword));
        }

        /// <summary>
        /// Подписывает файл сертификатом
        /// </summary>
        public static void SignFile(string destFile, string sourceFile, String certificateFile, String certificatePassword)
        {
            File.WriteAllBytes(destFile, SignFile(sourceFile, certificateFile, certificatePassword));
        }

        /// <summary>
        /// Подписывает файл сертификатом
        /// </summary>
        public static byte[] SignFile(String sourceFile, String certificateFile, String certificatePassword)
        {
            // FileShare.ReadWrite lets the key file be opened while another process holds it open;
            // the stream is disposed once signing returns.
            using (var certStream = new FileStream(certificateFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return SignFile(sourceFile, certStream, certificatePassword);
        }

        /// <summary>
        /// Подписывает файл сертификатом
        /// </summary>
        public static byte[] SignFile(String sourceFile, Stream cert, String certificatePassword)
        {
            using (var fs = new FileStream(sourceFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var gc = new GostCMS();
                // The key store stream, input and password are all set before GenerateCMS, and the
                // signed message is then taken from output.
                gc.pkcs12 = cert;

                // The whole file is signed as one byte array sized from its length when opened.
                var content = new byte[fs.Length];
                // Read may return fewer bytes than asked, so it is repeated until the buffer is full.
                int offset = 0, readed;
                while (offset < content.Length && (readed = fs.Read(content, offset, content.Length - offset)) > 0)
                    offset += readed;

                gc.input = content;
                gc.password = certificatePassword;
                gc.GenerateCMS();

                return gc.output;
            }
        }

        /// <summary>
        /// Loads and time-checks the certificate from the key store, then returns its BIN digits;
        /// errors from either step propagate to the caller.
        /// </summary>
        public static string CheckCMS(string certificateFile, string certificatePassword)
        {
            var cert = GetCMSCertificate(certificateFile, certificatePassword);

            var bin = ExtractBIN(cert);

            return bin;
        }

        /// <summary>
        /// Scans the subject name values for one matching the BIN pattern and returns it without
        /// the three-letter prefix, e.g. BIN123456789012 gives 123456789012.
        /// </summary>
        public static string ExtractBIN(X509Certificate cert)
        {
            var bin = string.Empty;
            // Пытаемся найти в сертификате БИН
            foreach (var s in cert.SubjectDN.GetValues())
            {
                if (s == null) continue;
                var tmp = s.ToString();
                if (_binRegex.IsMatch(tmp))
                {
                    // A second matching value makes the BIN ambiguous, so the method throws
                    // instead of picking one.
                    if (!string.IsNullOrEmpty(bin))
                        throw new Exception("Не удалось однозначно определить БИН из подписи");
                    bin = tmp;
                }
            }
            // A subject with no matching value, including one with no values at all, is an error.
            if (string.IsNullOrEmpty(bin))
                throw new Exception("Не удалось определить БИН из подписи");

            return bin.Substring(3);
        }

        /// <summary>
        /// Возвращает сертификат из подпись/сертификат/подпись/данные
        /// </summary>
        public static X509Certificate GetCMSCertificate(string certificateFile, String certificatePassword)
        {
            using (var certStream = new FileStream(certificateFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return GetCMSCertificate(certStream, certificatePassword);
        }

        /// <summary>
        /// Возвращает сертификат из подпись/сертификат/подпись/данные
        /// </summary>
        public static X509Certificate GetCMSCertificate(Stream certStream, String certificatePassword)
        {
            GostCMS gc;
            try
            {
                gc = new GostCMS();
                gc.pkcs12 = certStream;
                gc.password = certificatePassword;
                // Fixed sample content is signed only so that the output can be verified below and
                // yield the signer certificate.
                gc.input = Encoding.Unicode.GetBytes("CHECKCHECKCHECKCHECKCHECKCHECKCHECKCHECKCHECKCHECKCHECKCHECKCHECKCHECKCHECKCHECKCHECKCHECKCHECKCHECKCHECKCHECKCHECKCHECKCHECKCHECK");
                gc.GenerateCMS();
            }
            catch (Exception ex)
            {
                // Any failure while setting up or signing with the key store is wrapped, so the
                // caller sees the default wrong-password-or-damaged message with the cause as the
                // inner exception.
                throw new CannotReadEDSFileException(ex);
            }

            var file = new GostCMS();
            file.input = gc.output;
            try
            {
                file.VerifyCMS();
            }
            catch (CertificateExpiredException x)
            {
                throw new CertificateNotValidNowException(file.SignerCertificate, x);
            }

            
            // Validity against the current time is checked separately from verification, and a
            // failure here raises the same exception with no inner cause.
            if (!file.SignerCertificate.IsValidNow)
            {
                throw new CertificateNotValidNowException(file.SignerCertificate);
            }

            return file.SignerCertificate;
        }
    }
}
