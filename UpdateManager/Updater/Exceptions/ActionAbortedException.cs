/*
 * Marks an update deliberately stopped by the user, so completion handling can tell it apart from
 * other errors and show a plain message.
 */
using System;
using System.Runtime.Serialization;

namespace UpdateManager.Updater.Exceptions
{
    [Serializable]
    public class ActionAbortedException : Exception
    {
        public ActionAbortedException(SerializationInfo si, StreamingContext sc) : base(si, sc) { }

        public ActionAbortedException(string message)
            : base(message)
        { }

        public ActionAbortedException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
