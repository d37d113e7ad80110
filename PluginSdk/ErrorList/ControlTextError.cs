/*
 * Checks a WinForms control's text against a regular expression. Each TextChanged event reruns the
 * match and updates Failed, which in turn notifies any attached manager. When display on source is
 * on, it also shows or clears an ErrorProvider icon beside the control.
 */
using System.Windows.Forms;
using System.Text.RegularExpressions;
using PluginInterfaces.PluginHost.ErrorList;

namespace PluginSdk.ErrorList
{
    public class ControlTextError : ErrorListMemberBase
    {
        private readonly Control _control;
        private readonly Regex _regex;
        private readonly ErrorProvider _ep = new ErrorProvider();
        public ControlTextError(Control control, string regex, string errorDescription) : base(ErrorLevel.Error, errorDescription)
        {
            _regex = new Regex(regex);
            _control =  control;
            _control.TextChanged += ControlTextChanged;
            // Runs the check once at construction so that Failed matches the starting text before
            // any edit.
            ControlTextChanged(null, null);
        }
        void ControlTextChanged(object sender, System.EventArgs e)
        {
            // IsMatch finds the pattern anywhere in the text unless the pattern anchors itself.
            Failed = ! _regex.IsMatch(_control.Text);
            if (_displayOnSource && Failed) _ep.SetError(_control, Description);
            else _ep.SetError(_control, string.Empty);
        }

        public override int SourcesCount
        {
            get { return 1; }
        }
        public override void GoToSource(int index0)
        {
            // The index is ignored because there is one source, and a manager must already be
            // attached.
            _manager.ActivateControl(_control);
        }
        private bool _displayOnSource = false;
        public override bool DisplayOnSource
        {
            set
            {
                _displayOnSource = value;
                // Checks again at once, so the icon appears or goes away without waiting for the
                // next edit.
                ControlTextChanged(null, null);
            }
        }
    }
}
