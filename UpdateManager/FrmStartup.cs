/*
 * Runs one check for a program update per install directory and drives the windows and tray icon
 * that follow it. The constructor claims a named wait handle; a later launch finds it taken, may
 * signal it, and is told not to start. Load starts a BackgroundWorker that tests the connection
 * and asks the update worker whether a newer version exists. The completion handler turns the
 * result into a state in ProgramStateParams and opens the matching dialog. A pool thread waiting
 * on the handle, or tray clicks, call ActivateProgressForm, which reads that shared state to
 * decide what to bring forward.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using UpdateManager.Properties;
using UpdateManager.Updater.UpdateWorkers;
using UpdateManager.Tools;
using WebProxyManager;

namespace UpdateManager
{
    public partial class FrmStartup : Form, ICancelState
    {
        /// <summary>
        /// Base of the wait-handle name, combined with the install directory in UpdaterEventName.
        /// </summary>
        public const string EventName = "ClientHostUpdater";
        /// <summary>
        /// Written by the worker thread in CheckUpdate_DoWork with the answer from IsUpdateExist.
        /// </summary>
        private bool _isUpdateExist = false;
        private readonly NetworkUpdateWorker _networkUpdateWorker = new NetworkUpdateWorker();
        /// <summary>
        /// Error kept for ActivateProgressForm, which shows it when the user activates a failed
        /// check later.
        /// </summary>
        private Exception _lastOccuredException = null;
        /// <summary>
        /// Set only by the Cancel button and exposed through ICancelState.CancelPending; the form
        /// passes itself as that state to the connection test.
        /// </summary>
        private bool _cancelPending = false;

        #region private properties

        private string UpdaterEventName
        {
            get
            {
                // Backslashes and colons are stripped, so the name is just the path's text. For
                // base directory D:\Tools\ the name becomes DToolsClientHostUpdater, so copies
                // installed in different folders use different handles.
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, EventName).Replace("\\", "").Replace(":", "");
            }
        }

        #endregion

        /// <summary>
        /// Runs forever on a pool thread. The handle is manual-reset, so Reset is needed after each
        /// wake-up; without it WaitOne would return at once and the loop would spin. Invoke moves
        /// the activation onto the UI thread, which owns the form's controls.
        /// </summary>
        private void ActivateWaiterThreadFunc(object state)
        {
            EventWaitHandle waiter = (EventWaitHandle)state;

            while (true)
            {
                waiter.WaitOne();
                waiter.Reset();
                MethodInvoker mi = delegate { ActivateProgressForm(); };
                Invoke(mi);
            }
        }

        /// <summary>
        /// Read by the connection test through ICancelState.
        /// </summary>
        public bool CancelPending
        {
            get { return _cancelPending; }
        }

        // собственно событие ожидания
        private EventWaitHandle _event;

        /// <summary>
        /// If the named handle already exists, another instance owns it. A foreground launch sets
        /// it so that instance shows its window, and this one reports canStart false without
        /// InitializeComponent having run, so this form must not be shown. Only the first instance
        /// starts the waiter thread and builds its controls.
        /// </summary>
        public FrmStartup(out bool canStart)
        {
            canStart = true;
            bool createdNew;
            _event = new EventWaitHandle(false, EventResetMode.ManualReset, UpdaterEventName, out createdNew);
            if (!createdNew)
            {
                if (!ProgramStateParams.IsBackgroundMode) _event.Set();
                canStart = false;
            }
            else
            {
                // если событие создали в первый раз, то запускаем тред ожидания
                ThreadPool.QueueUserWorkItem(ActivateWaiterThreadFunc, _event);

                InitializeComponent();
                Text = ApplicationInfo.ApplicationDescription;

                InitializeWorker();
                InitializeStartupProperties();
            }
        }

        /// <summary>
        /// Flips on each tmrTimer tick to make the tray icon blink.
        /// </summary>
        private bool _iconHighlighted = false;

        /// <summary>
        /// The tray icon is visible only in background mode, where the form is hidden and minimized
        /// and the icon is the only sign of the check. CurrentWindow starts as this form so that
        /// activation has a target.
        /// </summary>
        private void InitializeStartupProperties()
        {
            ntfIcon.Text = "Обновление программы - " + ApplicationInfo.ApplicationDescription;
            ntfIcon.Icon = Resources.Blue;
            ntfIcon.Visible = ProgramStateParams.IsBackgroundMode;
            tmrTimer.Enabled = true;

            if (ProgramStateParams.IsBackgroundMode)
            {
                Visible = false;
                WindowState = FormWindowState.Minimized;
            }

            ProgramStateParams.CurrentWindow = this;
        }

        private void InitializeWorker()
        {
            _networkUpdateWorker.ApplicationName = ApplicationInfo.ApplicationName;
            _networkUpdateWorker.ApplicationExeFile = Path.Combine(Application.StartupPath,
                                                                      ApplicationInfo.ApplicationProccessName);
        }

        /// <summary>
        /// Runs on the worker thread. Exceptions are caught and stored in e.Result, so the
        /// completion handler finds them there instead of in e.Error. When the user cancels the
        /// connection test, a ConnectionAbortedByUser exception carries that outcome the same way.
        /// A finished check puts a bool in e.Result.
        /// </summary>
        private void CheckUpdate_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                e.Result = null;

                if (WebServiceConnectionTester.TestConnection<ApplicationUpdateServiceWrapper>(_networkUpdateWorker.UpdateService, ShowInTaskbar, this, this) == ConnectionTestResult.CanceledByUser)
                    throw new ConnectionAbortedByUser("Подключение было прервано пользователем.");

                _isUpdateExist = _networkUpdateWorker.IsUpdateExist();
                e.Result = _isUpdateExist;
            }
            catch (Exception ex)
            {
                e.Result = ex;
            }
        }

        /// <summary>
        /// Runs on the UI thread. Order matters: the proxy-authentication case returns before
        /// TryClose, so the form stays open and a later activation can restart the check. A user
        /// abort closes at once. When an update exists, the modal FrmUpdatesAvailable dialog runs
        /// first and the form closes only after it returns. The error dialog and the not-found
        /// dialog appear only when ShowInTaskbar is true, that is once the user has brought the
        /// form up.
        /// </summary>
        private void CheckUpdate_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Takes e.Error first and falls back to an exception placed in e.Result by
                // CheckUpdate_DoWork.
                Exception err = e.Error;
                if (e.Error == null)
                    err = e.Result as Exception;

                if (err != null)
                {
                    ProgramStateParams.UpdateCheckActionState = UpdateCheckActionState.Failure;
                    _lastOccuredException = err;
                    if (err is WebException)
                    {
                        WebException webError = (WebException)err;
                        switch (webError.Status)
                        {
                            case WebExceptionStatus.Timeout:
                                break;
                            case WebExceptionStatus.NameResolutionFailure:
                                break;
                        }
                    }

                    if (err is ProxyAuthorizationRequiredException)
                    {
                        SetUpdateCheckState(UpdateCheckActionState.AuthentificationRequired, err);
                        return;
                    }
                    if(err is ConnectionAbortedByUser)
                    {
                        Close();
                        return;
                    }
                    if (ShowInTaskbar)
                        FrmErrorInfo.Show(err, this);

                    SetUpdateCheckState(UpdateCheckActionState.Failure, err);
                }
                else if (e.Result != null)
                {
                    if (!(bool)e.Result)
                    {
                        Hide();
                        if (ShowInTaskbar)
                        {
                            FrmUpdatesNotFound f = new FrmUpdatesNotFound();
                            ProgramStateParams.CurrentWindow = f;
                            f.ShowDialog();
                        }

                        SetUpdateCheckState(UpdateCheckActionState.UpdatesNotFound, null);
                    }
                    else
                    {
                        Hide();
                        FrmUpdatesAvailable f = new FrmUpdatesAvailable(_networkUpdateWorker.CurrentVersion, 
                                                                        _networkUpdateWorker.UpdateVersion,
                                                                        _networkUpdateWorker.UpdateInfo, 
                                                                        _networkUpdateWorker.Proxy);
                        ntfIcon.Visible = false;
                        ProgramStateParams.CurrentWindow = f;
                        ProgramStateParams.UpdateCheckActionState = UpdateCheckActionState.UpdatesAvailable;
                        f.ShowDialog();
                        Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Hide();
                if (ShowInTaskbar)
                    FrmErrorInfo.Show(ex, this);
                else
                    SetUpdateCheckState(UpdateCheckActionState.Failure, ex);
            }
            TryClose();
        }

        /// <summary>
        /// In background mode, while the form has not been shown in the taskbar, it stays open so
        /// the tray icon and its balloon remain clickable and can lead back to
        /// ActivateProgressForm.
        /// </summary>
        public void TryClose()
        {
            if (ProgramStateParams.IsBackgroundMode && !ShowInTaskbar)
                return;
            
            Close();
        }

        /// <summary>
        /// Stores the state in ProgramStateParams. Failure and AuthentificationRequired keep the
        /// exception and show a tray balloon for 3000 ms; clicking it calls ActivateProgressForm.
        /// UpdatesNotFound closes the form. The other states change nothing else.
        /// </summary>
        private void SetUpdateCheckState(UpdateCheckActionState checkState, Exception ex)
        {
            ProgramStateParams.UpdateCheckActionState = checkState;

                switch (checkState)
                {
                    case UpdateCheckActionState.InAction:
                        break;
                    case UpdateCheckActionState.Success:
                        break;
                    case UpdateCheckActionState.Failure:
                        _lastOccuredException = ex;
                        ntfIcon.ShowBalloonTip(3000, "Ошибка", "Возникла ошибка при попытки проверки обновления программы - "+ ApplicationInfo.ApplicationDescription, ToolTipIcon.Error);
                        break;
                    case UpdateCheckActionState.AuthentificationRequired:
                        _lastOccuredException = ex;
                        ntfIcon.ShowBalloonTip(3000, "Требуется аутентификация", "Не удается проверить обновления программы - " + ApplicationInfo.ApplicationDescription, ToolTipIcon.Info);
                        break;
                    case UpdateCheckActionState.UpdatesNotFound:
                        Close();
                        break;
                    default:
                        break;
                }
        }

        private bool _loaded = false;
        private void StartupForm_Load(object sender, EventArgs e)
        {
            // Mono raises Load again when setting ShowInTaskbar recreates the handle; only the first Load starts the check.
            if (_loaded) return;
            _loaded = true;

            if (ProgramStateParams.IsBackgroundMode)
            {
                WindowState = FormWindowState.Minimized;
            }

            bwUpdateChecker.RunWorkerAsync();
        }

        /// <summary>
        /// Closes the form on each tick of tmrCloseForm (800 ms interval).
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Fires every 1000 ms. While the check is InAction the icon alternates blue and gray; on
        /// Failure it alternates red and gray; in other states it keeps its last image.
        /// </summary>
        private void tmrTimer_Tick(object sender, EventArgs e)
        {
            _iconHighlighted = !_iconHighlighted;
            if (ProgramStateParams.UpdateCheckActionState == UpdateCheckActionState.InAction)
                ntfIcon.Icon = _iconHighlighted ? Resources.Blue : Resources.Gray;
            else if (ProgramStateParams.UpdateCheckActionState == UpdateCheckActionState.Failure)
                ntfIcon.Icon = _iconHighlighted ? Resources.Red : Resources.Gray;
        }

        private bool _errorShowed = false;
        /// <summary>
        /// Hides the tray icon so it does not stay in the notification area after the form has
        /// closed.
        /// </summary>
        private void FrmStartup_FormClosing(object sender, FormClosingEventArgs e)
        {
            ntfIcon.Visible = false;
        }

        /// <summary>
        /// The reaction depends on the shared state. InAction brings the progress form forward.
        /// AuthentificationRequired restarts the check. Failure shows the stored error once and
        /// then closes; _errorShowed keeps repeated activations from opening it again. Any other
        /// state activates ProgramStateParams.CurrentWindow, for example an open updates dialog.
        /// </summary>
        private void ActivateProgressForm()
        {
            if (ntfIcon != null) ntfIcon.Visible = false;
            if (ProgramStateParams.UpdateCheckActionState == UpdateCheckActionState.InAction)
            {
                WindowState = FormWindowState.Normal;
                Show();
                Activate();
                BringToFront();
                ShowInTaskbar = true;
                return;
            }

            if (ProgramStateParams.UpdateCheckActionState == UpdateCheckActionState.AuthentificationRequired)
            {
                ShowInTaskbar = true;
                Show();
                Activate();
                BringToFront();
                // Safe to restart because AuthentificationRequired is set only after the previous
                // run completed. The state goes back to InAction, so an activation while this run
                // lasts only shows the form: RunWorkerAsync throws if the worker is still busy.
                ProgramStateParams.UpdateCheckActionState = UpdateCheckActionState.InAction;
                bwUpdateChecker.RunWorkerAsync();
                return;
            }

            if(ProgramStateParams.UpdateCheckActionState == UpdateCheckActionState.Failure)
            {
                WindowState = FormWindowState.Normal;
                Show();
                Activate();
                BringToFront();
                ShowInTaskbar = true;
                if(_errorShowed) return;
                _errorShowed = true;
                FrmErrorInfo.Show(_lastOccuredException, "При попытке проверить наличие обновления программы возникла ошибка", this);
                Close();
                return;
            }

            if (ProgramStateParams.CurrentWindow != null)
            {
                ProgramStateParams.CurrentWindow.Activate();
                ProgramStateParams.CurrentWindow.BringToFront();
            }
        }

        private void ntfIcon_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            ActivateProgressForm();
        }

        private void ntfIcon_BalloonTipClicked(object sender, EventArgs e)
        {
            ActivateProgressForm();
        }

        /// <summary>
        /// The button is disabled so the flag is raised only once; the form does not close here.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            btnCancel.Enabled = false;
            _cancelPending = true;
        }
    }
}
