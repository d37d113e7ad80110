/*
 * Base for error-list entries. The level and description are fixed at construction, subclasses set
 * the Failed flag, and the entry links to one IErrorListManager at a time. Setting Failed first
 * tells the attached manager through MemberStatusChanged and then raises FailedChanged. Attaching
 * registers the entry with the manager; detaching unregisters it.
 */
using System;
using PluginInterfaces.PluginHost.ErrorList;

namespace PluginSdk.ErrorList
{
    public abstract class ErrorListMemberBase : IErrorListMember
    {
        private readonly ErrorLevel _errorLevel;
        private readonly string _description;

        protected ErrorListMemberBase(ErrorLevel errorLevel, string description)
        {
            if (description == null) throw new ArgumentNullException("description");
            // Unknow is rejected, so each member carries a real level.
            if (errorLevel == ErrorLevel.Unknow) throw new ArgumentException("Неправильный тип ошибки", "errorLevel");
            _errorLevel = errorLevel;
            _description = description;
        }
        public ErrorLevel ErrorLevel
        {
            get { return _errorLevel; }
        }
        public string Description
        {
            get { return _description; }
        }
        public abstract int SourcesCount { get; }
        public abstract void GoToSource(int index0);
        public abstract bool DisplayOnSource { set; }
        private bool _failed = false;
        private event FailedChangedDelegate _failedChanged = null;
        public event FailedChangedDelegate FailedChanged
        {
            add
            {
                _failedChanged += value;
            }
            remove
            {
                _failedChanged -= value;
            }
        }
        public bool Failed
        {
            get { return _failed; } 
            // Notifies on every assignment, even when the value has not changed, so listeners may
            // get the same status twice.
            protected set 
            { 
                _failed = value;
                if (ManagerAttached) _manager.MemberStatusChanged(this);
                if (_failedChanged != null) _failedChanged(this);
            }
        }
        /// <summary>
        /// Null means no manager is attached; subclasses such as ControlTextError use the field
        /// directly to reach the manager.
        /// </summary>
        protected IErrorListManager _manager = null;
        public bool ManagerAttached
        {
            get { return _manager != null; }
        }
        public virtual void AttachToManager(IErrorListManager manager)
        {
            if (manager == null) throw new ArgumentNullException("manager");
            // Attaching again first unregisters from the earlier manager, so through this method a
            // member stays registered with one manager.
            if (ManagerAttached) DetachFromManager();
            _manager = manager;
            _manager.RegisterMember(this);
        }

        public virtual void  DetachFromManager()
        {
            // Unregisters and clears _manager, so ManagerAttached is false afterwards.
            if (ManagerAttached) { _manager.UnregisterMember(this); _manager = null; }
        }
    }
}
