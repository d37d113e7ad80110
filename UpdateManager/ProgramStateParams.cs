/*
 * Process-wide shared state: check progress, background mode and the window to bring forward on
 * activation.
 */
using System.Windows.Forms;

namespace UpdateManager
{
    public static class ProgramStateParams
    {
        public static UpdateCheckActionState UpdateCheckActionState = UpdateCheckActionState.InAction;
        public static bool IsBackgroundMode = false;
        public static Form CurrentWindow = null;
    }
}
