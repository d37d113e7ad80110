/*
 * Shows an exception in a modal dialog. Every public Show overload funnels into one private Show,
 * which builds the form and fills message, details and report from the exception, or from a
 * placeholder when it is null. It then prepends an optional custom message and opens the dialog.
 * ShowOnError runs a delegate and routes any exception it throws into that dialog, and
 * RegisterUnhandled hooks the app domain's unhandled-exception event to show a critical variant.
 * Inside the form, the details pane is hidden or shown by resizing the window, and the report text
 * can be copied to the clipboard or saved to a file.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PluginSdk.Diagnostics
{
    public partial class frmExceptionInfo : System.Windows.Forms.Form
    {
        /// <summary>
        /// Placeholder put into message, details and report alike when Show receives a null
        /// exception.
        /// </summary>
        private const string NoDataText = "[Нет данных]";

        public frmExceptionInfo()
        {
            InitializeComponent();
        }

        public string ExceptionMessage
        {
            get { return tbExceptionMessage.Text; }
            set { tbExceptionMessage.Text = value; }
        }

        public string ExceptionDetails
        {
            get { return tbExceptionDetails.Text; }
            set { tbExceptionDetails.Text = value; }
        }

        /// <summary>
        /// Text used by both copy and save; Show sets it either from GetExceptionReport or to the
        /// placeholder.
        /// </summary>
        private string _exceptionReport = string.Empty;
        public string ExceptionReport
        {
            get { return _exceptionReport; }
            set { _exceptionReport = value; }
        }

        /// <summary>
        /// Uses ToString, which includes type, message and stack trace, not just Message; null
        /// yields an empty report.
        /// </summary>
        private static string GetExceptionReport(Exception ex)
        {
            if (ex == null) return string.Empty;
            return ex.ToString();
        }

        public static void Show(Exception ex)
        {
            Show(null, ex, false);
        }
        public static void Show(IWin32Window owner, Exception ex)
        {
            Show(owner, ex, false);
        }

        /// <summary>
        /// The critical overloads are private; the unhandled-exception handler reaches this one
        /// with critical set to true.
        /// </summary>
        private static void Show(Exception ex, bool critical)
        {
            Show(null, ex, null, critical);
        }
        private static void Show(IWin32Window owner, Exception ex, bool critical)
        {
            Show(owner, ex, null, critical);
        }

        public static void Show(Exception ex, string customMessage)
        {
            Show(null, ex, customMessage, false);
        }
        public static void Show(IWin32Window owner, Exception ex, string customMessage)
        {
            Show(owner, ex, customMessage, false);
        }

        /// <summary>
        /// Critical mode only swaps the caption text and turns it red; the rest of the form is
        /// built the same way.
        /// </summary>
        private static void Show(IWin32Window owner, Exception ex, string customMessage, bool critical)
        {
            var frm = new frmExceptionInfo();
            if (critical)
            {
                frm.lCaption.Text = "Возникла критическая ошибка. Приложение будет закрыто";
                frm.lCaption.ForeColor = Color.Red;
            }
            if (ex != null)
            {
                frm.ExceptionMessage = ex.Message;
                frm.ExceptionDetails = ex.ToString();
                frm.ExceptionReport = GetExceptionReport(ex);
            }
            else
            {
                frm.ExceptionMessage = NoDataText;
                frm.ExceptionDetails = NoDataText;
                frm.ExceptionReport = NoDataText;
            }

            // For example, a custom message "Save failed" with ex.Message "Disk full" shows "Save
            // failed" above "Disk full" on separate lines; details and report keep the raw
            // exception text.
            if (!string.IsNullOrEmpty(customMessage))
                frm.ExceptionMessage = customMessage + Environment.NewLine + frm.ExceptionMessage;

            frm.SetDetailsVisible(true);
            // Blocks until the dialog closes; a null owner shows it without an owner window.
            frm.ShowDialog(owner);
        }

        public static void ShowOnError(MethodInvoker method)
        {
            ShowOnError(null, method);
        }

        public static void ShowOnError(IWin32Window owner, MethodInvoker method)
        {
            ShowOnError(owner, null, method);
        }
        /// <summary>
        /// A null delegate does nothing; an exception thrown by the delegate is shown and not
        /// rethrown, so the caller carries on after this call.
        /// </summary>
        public static void ShowOnError(IWin32Window owner, string customMessage, MethodInvoker method)
        {
            if (method == null) return;
            try
            {
                method();
            }
            catch (Exception ex)
            {
                Show(owner, ex, customMessage);
            }
        }
        /// <summary>
        /// Регистрирует стандартный обработчик необработанных исключений
        /// </summary>
        public static void RegisterUnhandled()
        {
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(ApplicationUnhandledException);
        }

        private static void ApplicationUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed object; if it is not an Exception, the as-cast gives null
            // and the dialog shows the placeholder texts under the red critical caption.
            Show(e.ExceptionObject as Exception, true);
        }

        /// <summary>
        /// Collapsing or expanding the lower pane also changes the form height by the pane's
        /// height, so the upper part keeps its size. For example, hiding a 212-pixel pane shrinks
        /// the form by 212 and remembers 212; showing again adds 212 back.
        /// </summary>
        private void SetDetailsVisible(bool visible)
        {
            // Returns when the pane is already in the requested state, so the height is never
            // added or subtracted twice.
            if (split.Panel2Collapsed == !visible) return;
            if (visible)
            {
                split.Panel2Collapsed = false;
                Height += _detailsPanelHeight;
                btnDetails.Checked = true;
            }
            else
            {
                // The height is read before collapsing, because once collapsed the pane no longer
                // has its visible size.
                _detailsPanelHeight = split.Panel2.Height;
                Height -= _detailsPanelHeight;
                split.Panel2Collapsed = true;
                btnDetails.Checked = false;
            }
        }

        private void btnDetails_Click(object sender, EventArgs e)
        {
            // The button's checked state mirrors pane visibility, so a click asks for the opposite
            // state.
            SetDetailsVisible(!btnDetails.Checked);
        }


        private void btnCopyToClipboard_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(ExceptionReport);
            lCopied.Visible = true;
            // The 2000 ms timer hides the label on its first tick and disables itself, so each
            // copy shows the notice for about two seconds.
            tmHideCopyStatus.Enabled = true;
        }

        private void btnSaveAs_Click(object sender, EventArgs e)
        {
            if (sfd.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // Any write error goes to an error message box instead of propagating, and the
                    // dialog stays open.
                    File.WriteAllText(sfd.FileName, ExceptionReport);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Не удалоcь сохранить файл: " + ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void tmHideCopyStatus_Tick(object sender, EventArgs e)
        {
            lCopied.Visible = false;
            tmHideCopyStatus.Enabled = false;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Overwritten on each hide; the 200 default only matters if the pane is shown without
        /// having been hidden first.
        /// </summary>
        private int _detailsPanelHeight = 200;
    }
}
