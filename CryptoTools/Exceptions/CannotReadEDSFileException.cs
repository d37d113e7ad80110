/*
 * Reports that a key store could not be opened or used. Constructors that receive no message or an
 * empty one, including the parameterless and inner-only ones, fall back to a fixed text saying the
 * password is wrong or the signature file is damaged.
 */
using System;
using System.Runtime.Serialization;

namespace CryptoTools.Exceptions
{
    [Serializable]
    public class CannotReadEDSFileException : Exception
    {
        public CannotReadEDSFileException(System.Runtime.Serialization.SerializationInfo si, StreamingContext sc)
            : base(si, sc) { }

        public CannotReadEDSFileException()
            : this(null, null)
        { }

        public CannotReadEDSFileException(Exception innerException)
            : this(null, innerException)
        { }

        public CannotReadEDSFileException(string message)
            : this(message, null)
        { }

        public CannotReadEDSFileException(string message, Exception innerException)
            : base(string.IsNullOrEmpty(message) ? "Введен неверный пароль, либо ЭЦП повреждена." : message, innerException)
        { }
    }
}
