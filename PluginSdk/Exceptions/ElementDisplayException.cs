/*
 * An exception type for failures while showing an element. It has the usual constructors,
 * including the serialization one, so instances can be serialized.
 */
using System;
using System.Runtime.Serialization;

namespace PluginSdk.Exceptions
{
    [Serializable]
    public class ElementDisplayException : Exception
    {
        public ElementDisplayException()
        {
        }

        public ElementDisplayException(string message)
            : base(message)
        {
        }

        public ElementDisplayException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public ElementDisplayException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
