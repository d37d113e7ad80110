/*
 * An exception for writing to a read-only field whose value is already set; it carries the field's
 * name along with a fixed Russian message.
 */
using System;

namespace PluginSdk.Exceptions
{
    public class ReadonlyFieldSetException : Exception
    {
        private readonly string _fieldName;

        public ReadonlyFieldSetException(string fieldName) : base("Поле только для чтение, значение которого уже установлено.")
        {
            _fieldName = fieldName;
        }

        public string FieldName
        {
            get { return _fieldName; }
        }
    }
}
