namespace UpdateManager
{
    using System;
    using System.Windows.Forms;
    using PluginSdk.Diagnostics;

    /// <summary>
    /// Окно сведений об ошибке: передает исключение в frmExceptionInfo в его порядке аргументов.
    /// </summary>
    internal static class FrmErrorInfo
    {
        public static void Show(Exception ex) { frmExceptionInfo.Show(ex); }

        public static void Show(Exception ex, IWin32Window owner) { frmExceptionInfo.Show(owner, ex); }

        public static void Show(Exception ex, string text, IWin32Window owner) { frmExceptionInfo.Show(owner, ex, text); }
    }
}
