using System;
using System.Runtime.Serialization;

namespace ReportPluginInstall.Exceptions
{
    /// <summary>
    /// Ошибка для случая, когда обязательное для заполнения поле имеет значение по умолчанию
    /// </summary>
    [Serializable]
    public class FieldEmptyException : Exception
    {
        private readonly string _fieldName;

        /// <summary>
        /// Needed so the exception can cross serialization boundaries; the field name isn't
        /// restored by this constructor and comes back as null.
        /// </summary>
        public FieldEmptyException( SerializationInfo si, StreamingContext sc )
            : base(si, sc)
        {

        }

        /// <summary>
        /// The message holds the field name as given, and FieldName keeps it for callers.
        /// </summary>
        public FieldEmptyException( string fieldName ) : 
            base( "Поле " + fieldName + " не заполнено" )
        {
            this._fieldName = fieldName;
        }

        public string FieldName
        {
            get { return this._fieldName; }
        }
    }
}
