using System;

using System.Runtime.Serialization;

namespace ReportContentManaging.Exceptions
{
    /// <summary>
    /// Исключение сертификат не действителен
    /// </summary>
    [Serializable]
    public class CertificateExpiredException : Exception
    {
        /// <summary>
        /// Deserialization constructor for exceptions that cross a serialization boundary.
        /// </summary>
        public CertificateExpiredException(SerializationInfo si, StreamingContext sc)
            : base(si, sc)
        {
        }

        /// <summary>
        /// Исключение сертификат не действителен
        /// </summary>
        public CertificateExpiredException()
            : base("Сертификат недействителен.")
        {
        }
    }
}
