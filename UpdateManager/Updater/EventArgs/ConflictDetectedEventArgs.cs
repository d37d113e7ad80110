/*
 * Holds a conflict message, its exception and a DialogResult. All three can be set after
 * construction, so any code holding the instance can replace the DialogResult answer.
 */
using System;
using System.Windows.Forms;

namespace UpdateManager.Updater.EventArgs
{
    public class ConflictDetectedEventArgs
    {
        private DialogResult _dialogResult;
        private string _message;
        private Exception _exception;
        public ConflictDetectedEventArgs(string message, Exception ex, DialogResult dialogResult)
        {
            _message = message;
            _dialogResult = dialogResult;
            _exception = ex;
        }

        public DialogResult DialogResult
        {
            get { return _dialogResult; }
            set { _dialogResult = value; }
        }
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }
        public Exception Exception
        {
            get { return _exception; }
            set { _exception = value; }
        }
    }
}
