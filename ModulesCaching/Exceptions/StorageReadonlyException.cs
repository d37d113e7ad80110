/*
 * Exception for a module storage that cannot be written to. Message always returns the same fixed
 * text, built once in the static constructor, whichever constructor was used. The cause stays in
 * InnerException. PublicationManager throws it when the descriptor write check or a save fails.
 */
using System;
using System.Runtime.Serialization;

namespace ModulesCaching.Exceptions
{
    [Serializable]
    public class StorageReadonlyException : Exception
    {
        private static readonly string ExceptionMsg;

        static StorageReadonlyException()
        {
            ExceptionMsg = "Хранилище модулей доступно только для чтения. Необходим доступ на запись." + Environment.NewLine + 
                            "Это может произойти в случае некорректной установки программы, либо из-за настроек политики безопасности." + Environment.NewLine +
                            "Обратитесь к вашему системному администратору.";
        }

        public StorageReadonlyException()
            : base()
        {
        }

        /// <summary>
        /// The empty message given to the base constructor is never shown, because Message is
        /// overridden.
        /// </summary>
        public StorageReadonlyException(Exception innerException)
            :base(string.Empty,innerException)
        {
        }

        public StorageReadonlyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public override string Message
        {
            get
            {
                return ExceptionMsg;
            }
        }
    }
}
