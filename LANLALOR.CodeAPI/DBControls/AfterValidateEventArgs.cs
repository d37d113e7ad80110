/*
 * Event data with one read-only flag, fixed by the constructor, telling handlers whether a
 * validation passed.
 */
using System;

namespace LANLALOR.CodeAPI.DBControls
{
    public class AfterValidateEventArgs : EventArgs
    {
        readonly private bool _isValid = false;

        public AfterValidateEventArgs(bool isValid)
        {
            _isValid = isValid;
        }

        public bool IsValid
        {
            get { return _isValid; }
        }

    }
}
