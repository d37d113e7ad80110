/*
 * Builds a validation error driven by a group of controls. ControlsGroupErrorParams collects
 * control/event-name pairs, a check delegate, a level and a description. ControlsGroupError takes
 * them, looks up each named event by reflection and attaches one shared handler, so any of those
 * events reruns the check. The check's out flag becomes Failed, and when DisplayOnSource is on, an
 * ErrorProvider shows the description next to every control of the group, clearing it again once
 * the check passes. SourcesCount and GoToSource expose the distinct controls by index so one can
 * be passed to the base's manager for activation.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using PluginInterfaces.PluginHost.ErrorList;

namespace PluginSdk.ErrorList
{
    /// <summary>
    /// Immutable control/event-name pair; the constructor rejects an empty event name or a null
    /// control.
    /// </summary>
    public class ControlEventBindInfo
    {
        public ControlEventBindInfo(string eventName, Control control)
        {
            if (string.IsNullOrEmpty(eventName)) throw new ArgumentException("eventName is empty");
            if (control == null) throw new ArgumentNullException("control");
            _eventName = eventName;
            _control = control;
        }
        private readonly Control _control;

        public Control Control
        {
            get { return _control; }
        }

        private readonly string _eventName;

        public string EventName
        {
            get { return _eventName; }
        }
    }

    public class ControlsGroupErrorParams
    {
        /// <summary>
        /// Defaults to an empty description and ErrorLevel.Error.
        /// </summary>
        public ControlsGroupErrorParams() : this(string.Empty, ErrorLevel.Error)
        {
            
        }
        public ControlsGroupErrorParams(string description) : this(description, ErrorLevel.Error)
        {
            
        }

        private readonly List<ControlEventBindInfo> _controlsBinds = new List<ControlEventBindInfo>();
        public ControlsGroupErrorParams(string description, ErrorLevel errorLevel)
        {
            Description = description;
            ErrorLevel = errorLevel;
        }

        /// <summary>
        /// Argument order is the reverse of the ControlEventBindInfo constructor; invalid input
        /// therefore throws here, at AddBind time. Duplicate pairs are kept.
        /// </summary>
        public void AddBind(Control control, string eventName)
        {
            _controlsBinds.Add(new ControlEventBindInfo(eventName, control));
        }

        /// <summary>
        /// Пара Control,event по которым будет проверяться
        /// </summary>
        public List<ControlEventBindInfo> ControlsBinds
        {
            get { return _controlsBinds; }
        }

        /// <summary>
        /// Has to be set before the params reach ControlsGroupError, whose constructor throws on
        /// null.
        /// </summary>
        private CalculateErrorStateDelegate _checkMethod = null;
        /// <summary>
        /// Метод, выполняющий оценку состояния ошибки. В нем нужно установить выходной 
        /// параметр errorPresent в true (существует) или false (не существует)
        /// </summary>
        public CalculateErrorStateDelegate CheckMethod
        {
            get { return _checkMethod; }
            set { _checkMethod = value; }
        }

        private ErrorLevel _errorLevel = ErrorLevel.Error;

        public ErrorLevel ErrorLevel
        {
            get { return _errorLevel; }
            set { _errorLevel = value; }
        }

        private string _description = string.Empty;
        /// <summary>
        /// Короткое описание ошибки (например: "Не указан email")
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
    }
    /// <summary>
    /// firedControl is null when the recheck came from RefreshState or DisplayOnSource, or when the
    /// event sender is not a Control.
    /// </summary>
    public delegate void CalculateErrorStateDelegate(ControlsGroupError sender, Control firedControl,  out bool errorPresent);
    /// <summary>
    /// Ошибка, основанная на группе контроллов
    /// </summary>
    public class ControlsGroupError : ErrorListMemberBase
    {
        private readonly CalculateErrorStateDelegate _checkMethod;
        private readonly List<Control> _controls = new List<Control>();
        private readonly ErrorProvider _ep = new ErrorProvider();

        /// <summary>
        /// No check runs here; the state is first computed when a bound event fires, RefreshState
        /// is called or DisplayOnSource is set.
        /// </summary>
        public ControlsGroupError(ControlsGroupErrorParams createParams) : base(createParams.ErrorLevel, createParams.Description)
        {
            if (createParams.ControlsBinds == null) throw new ArgumentNullException("createParams.ControlsBinds");
            if (createParams.CheckMethod == null) throw new ArgumentNullException("createParams.CheckMethod");
            _checkMethod = createParams.CheckMethod;
            BindToControls(createParams.ControlsBinds);
        }

        /// <summary>
        /// Контроллы которые будут влиять на состояние ошибки
        /// </summary>
        public Control[] Controls
        {
            // Returns a copy, so callers cannot alter the internal list.
            get { return _controls.ToArray(); }
        }

        /// <summary>
        /// Перепроверяет состояние
        /// </summary>
        public void RefreshState()
        {
            RefreshState(null);
        }

        private void RefreshState(Control sender)
        {
            bool errorPresent;
            // Runs synchronously inside the firing control's event, once per bound event raised.
            _checkMethod(this, sender, out errorPresent);
            Failed = errorPresent;
            // Example: display enabled and check reports an error, then every control gets the
            // description; in any other case the empty string clears the ErrorProvider icon.
            bool displayOnSource = _displayOnSource && Failed;
            foreach (var control in _controls)
            {
                _ep.SetError(control, displayOnSource ? Description : string.Empty);
            }
        }

        private void StateChanged(object sender, EventArgs e)
        {
            RefreshState(sender as Control);
        }

        /// <summary>
        /// Привязывает группу контроллов к общему обработчику для перепроверки состояния ошибки
        /// </summary>
        /// <param name="bindsInfo">обработчик событий контроллов</param>
        private void BindToControls(IEnumerable<ControlEventBindInfo> bindsInfo)
        {
            EventInfo ei;
            foreach (ControlEventBindInfo bindInfo in bindsInfo)
            {
                // A control bound to several events is listed once, keeping the order of its first
                // bind.
                if (!_controls.Contains(bindInfo.Control))
                    _controls.Add(bindInfo.Control);
                // Only events found by name on the control's runtime type can be bound; a missing
                // one throws ArgumentException.
                ei = bindInfo.Control.GetType().GetEvent(bindInfo.EventName);
                if (ei == null)
                    throw new ArgumentException("Event '" + bindInfo.EventName + "' not found in Control with name '" +
                                                bindInfo.Control.Name + "'");
                // The attached delegate is a plain EventHandler, so the event's delegate type must
                // accept it; each bind adds its own subscription.
                ei.AddEventHandler(bindInfo.Control, new EventHandler(StateChanged));
            }
        }

        /// <summary>
        /// Counts distinct controls, not binds.
        /// </summary>
        public override int SourcesCount
        {
            get { return _controls.Count; }
        }

        public override void GoToSource(int index0)
        {
            // index0 is zero-based in first-bind order; an out-of-range index makes the list
            // throw.
            _manager.ActivateControl(_controls[index0]);
        }

        /// <summary>
        /// Setting it rechecks immediately, so error icons appear or disappear without waiting for
        /// a control event.
        /// </summary>
        public override bool DisplayOnSource
        {
            set
            {
                _displayOnSource = value;
                RefreshState(null);
            }
        }

        private bool _displayOnSource = false;

    }
}
