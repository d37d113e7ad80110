/*
 * Reports a certificate outside its validity period and keeps the certificate so the message can
 * show its dates. The base message is left empty, and Message is overridden to build its text each
 * time it is read.
 */
using System;
using System.Runtime.Serialization;

using Kz.GammaTech.X509;


namespace CryptoTools.Exceptions
{
    [Serializable]
    public class CertificateNotValidNowException : Exception
    {
        private readonly X509Certificate _certificate;

        public CertificateNotValidNowException(System.Runtime.Serialization.SerializationInfo si, StreamingContext sc)
            : base(si, sc)
        { }

        public CertificateNotValidNowException()
            : this(null, null)
        { }

        public CertificateNotValidNowException(X509Certificate certificate)
            : this(certificate, null)
        { }

        public CertificateNotValidNowException(X509Certificate certificate, Exception inner)
            : base(string.Empty, inner)
        {
            _certificate = certificate;
        }

        public override string Message
        {
            get
            {
                var tmp = "Сертификат в данный момент не действителен.";
                // With a certificate, the fixed text gets the NotBefore and NotAfter dates
                // appended as short dates in the current culture; without one, only the fixed text
                // is returned.
                if (_certificate != null)
                    tmp += " срок действия указанного сертификата c "
                        + _certificate.NotBefore.ToShortDateString()
                        + " по "
                        + _certificate.NotAfter.ToShortDateString()
                        + ".";
                return tmp;
            }
        }
    }
}
