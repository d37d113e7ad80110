/*
 * Read-only pair of an ActionType and its text data. It does not derive from System.EventArgs.
 */
using System;
using UpdateManager.Updater.Enums;

namespace UpdateManager.Updater.EventArgs
{
    public class ActionChangedEventArgs
    {
        private ActionType _actionType;
        private string _actionData;
        public ActionChangedEventArgs(ActionType actionType, string actionData)
        {
            _actionData = actionData;
            _actionType = actionType;
        }
        public ActionType Type
        {
            get { return _actionType; }
        }
        public string ActionData
        {
            get { return _actionData; }
        }
    }
}
