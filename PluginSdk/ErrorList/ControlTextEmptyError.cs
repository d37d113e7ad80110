/*
 * An error that fails while a control's text has no non-whitespace character, with a default
 * Russian message.
 */
using System.Windows.Forms;
using PluginInterfaces.PluginHost.ErrorList;

namespace PluginSdk.ErrorList
{
    public class ControlTextEmptyError : ControlTextError
    {
        public ControlTextEmptyError(Control control) : this(control, "Поле не заполнено"){}
        /// <summary>
        /// The pattern \S matches any non-space character, so "" and "   " fail while " a" passes.
        /// </summary>
        public ControlTextEmptyError(Control control, string errorDescription) : base(control, "\\S", errorDescription){}
    }
}
