/*
 * Event data that lets a validating handler mark the event handled and report its own verdict and
 * error text. A fresh instance means valid, with no error.
 */
using System.ComponentModel;

namespace LANLALOR.CodeAPI.DBControls
{
    public class HandledValidatingEventArgs : HandledEventArgs
    {
        private bool _isValid = true;
        private string _errorString = "";

        public bool IsValid
        {
            get { return _isValid; }
            set { _isValid = value; }
        }

        public string Error
        {
            get { return _errorString; }
            set { _errorString = value; }
        }

    }
}
