/*
 * Runs a program update on a background worker while this form shows its progress. The constructor
 * clears leftover update folders, creates a fresh uniquely named one and configures both workers,
 * and loading the form starts the worker. The worker waits until the updated program is closed,
 * then runs Prepare and DoUpdate on the shared update manager, first with the network worker and
 * then with the local worker, and commits. Progress reports tick the step checkboxes, manager
 * events fill the action list, and completion reports the outcome, starts the main program on
 * success and exits.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using UpdateManager.Tools;
using UpdateManager.Updater;
using UpdateManager.Updater.EventArgs;
using UpdateManager.Updater.Exceptions;
using UpdateManager.Updater.UpdateWorkers;
using System.Diagnostics;

namespace UpdateManager
{
    public partial class FrmUpdater : Form
    {
        /// <summary>
        /// Old and new update folders are matched by this prefix and extension, so the code that
        /// builds folder names and the code that searches for them must keep using the same pair.
        /// </summary>
        private const string _updatesFolderPrefix = "Updates_";
        private const string _updatesFolderExt = ".upd";

        /// <summary>
        /// One manager instance is reused for both passes; setNetWorker and setLocalWorker swap its
        /// worker and folders between them.
        /// </summary>
        private readonly Updater.UpdateManager _updateManager = new Updater.UpdateManager();
        private readonly NetworkUpdateWorker _netWorkUpdateWorker = new NetworkUpdateWorker();
        private readonly LocalUpdateWorker _localUpdateWorker = new LocalUpdateWorker();

        /// <summary>
        /// Written on the worker thread at the end of a successful run and read through
        /// IsUpdateCompleteSuccess.
        /// </summary>
        private bool _isUpdateCompleteSuccess = false;
        /// <summary>
        /// Stays false while the update runs, so FormClosing refuses to close the form; it becomes
        /// true once the worker has finished, whether it failed or not.
        /// </summary>
        private bool _formCanClose = false;
        /// <summary>
        /// Empty until initUpdatesFolder runs; getUpdateFolder uses the empty value as its signal
        /// to create the folder lazily.
        /// </summary>
        private string _updatesFolder = string.Empty;





        public FrmUpdater()
        {
            InitializeComponent();

            Text = "Обновление - " + ApplicationInfo.ApplicationDescription;

            // Order matters: old folders are removed before the new one is created so the fresh
            // folder is not deleted, and the workers are set up after it exists. A failure is
            // shown to the user, but the form is still constructed.
            try
            {
                removeOldUpdates();

                initUpdatesFolder();

                initWorkers();

                _updateManager.UpdateActionChanged += _upateManager_UpdateActionChanged;
                _updateManager.ConflictDetected += _updateManager_ConflictDetected;
            }
            catch (Exception e)
            {
                FrmErrorInfo.Show(e, "Не удалось инициализировать процедуру загрузки обновления.", this);
            }
        }



        /// <summary>
        /// this() runs first, so the proxy is applied after the default setup and before Load
        /// starts the update.
        /// </summary>
        public FrmUpdater(IWebProxy Proxy):this()
        {
            _netWorkUpdateWorker.Proxy = Proxy;
        }



        private void initUpdatesFolder()
        {
            // Draws a new GUID name, e.g. Updates_ plus 32 hex digits plus .upd under the startup
            // path, until it finds one that does not exist yet.
            do
            {
                _updatesFolder = Path.Combine(Application.StartupPath, _updatesFolderPrefix + Guid.NewGuid().ToString("N") + _updatesFolderExt);
            } while (System.IO.Directory.Exists(_updatesFolder));

            Directory.CreateDirectory(_updatesFolder);
        }



        private string getUpdateFolder()
        {
            if (string.IsNullOrEmpty(_updatesFolder))
                initUpdatesFolder();

            return _updatesFolder;
        }



        private static void removeOldUpdates()
        {
            // Each folder is deleted recursively on its own; a folder that cannot be deleted is
            // reported and the loop goes on with the rest.
            string[] directories = Directory.GetDirectories(Application.StartupPath, _updatesFolderPrefix + "*" + _updatesFolderExt);
            for (int i = 0; i < directories.Length; i++)
            {
                try
                {
                    Directory.Delete(directories[i], true);
                }
                catch (Exception e)
                {
                    FrmErrorInfo.Show(e);
                }
            }

        }



        private void initWorkers()
        {
             _netWorkUpdateWorker.ApplicationName = ApplicationInfo.ApplicationName;
              _netWorkUpdateWorker.ApplicationExeFile = Path.Combine( Application.StartupPath, ApplicationInfo.ApplicationProccessName);


             _localUpdateWorker.ApplicationName = ApplicationInfo.ApplicationName;
             _localUpdateWorker.ApplicationExeFile = Path.Combine(Application.StartupPath, ApplicationInfo.ApplicationProccessName);
             // The local worker's work folder is the fresh update folder, the same one
             // setNetWorker later passes to the manager as the copy target.
             _localUpdateWorker.WorkFolder = getUpdateFolder();
        }



        private void cancelUpdateActions()
        {
            _updateManager.Cancel();
        }



        public bool IsUpdateCompleteSuccess
        {
            get { return _isUpdateCompleteSuccess; }
        }

        




        #region private EventHandler
        /// <summary>
        /// Raised from the worker thread; Invoke is synchronous, so the worker waits until the user
        /// answers, and e.DialogResult holds Retry or Cancel when the raiser resumes.
        /// </summary>
        void _updateManager_ConflictDetected(object sender, ConflictDetectedEventArgs e)
        {
            if (InvokeRequired)
            {
                this.Invoke(new UpdateManager.Updater.UpdateManager.ConflictDetectedHandler(_updateManager_ConflictDetected), sender, e);
            }
            else
                e.DialogResult = MessageBox.Show(this, "Файл: \n" + e.Message + "\n\nОшибка:\n" + e.Exception.Message, "Ошибка", MessageBoxButtons.RetryCancel, MessageBoxIcon.Error);
        }



        void _upateManager_UpdateActionChanged(object sender, ActionChangedEventArgs e)
        {

            // Action events arrive on the worker thread, so the entry is re-sent to the list box's
            // thread; every action type other than a file check is shown as a copy.
            if (lbxAction.InvokeRequired)
            {
                lbxAction.Invoke(new UpdateManager.Updater.UpdateManager.OnActionChanged(_upateManager_UpdateActionChanged), sender, e);
            }
            else
            {
                if (e.Type == Updater.Enums.ActionType.FileCheck)
                {
                    lbxAction.Items.Add("Проверка файла: " + e.ActionData);
                }
                else
                    lbxAction.Items.Add("Копирование файла: " + e.ActionData);
            }
        }
        #endregion




        private void run()
        {
            // Progress reporting must be enabled before the start, otherwise ReportProgress in
            // DoWork throws.
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.RunWorkerAsync();
        }



        /// <summary>
        /// For the first pass, the startup path is the manager's work folder and the fresh update
        /// folder is the copy target.
        /// </summary>
        private void setNetWorker()
        {
            _updateManager.WorkFolder = Application.StartupPath;
            _updateManager.Worker = _netWorkUpdateWorker;
            _updateManager.CopyUpdateFolder = getUpdateFolder();
        }



        /// <summary>
        /// For the second pass, the manager copies into the startup path itself, while the local
        /// worker uses the update folder as its work folder.
        /// </summary>
        private void setLocalWorker()
        {
            _updateManager.WorkFolder = Application.StartupPath;
            _updateManager.CopyUpdateFolder = _updateManager.WorkFolder;
            _updateManager.Worker = _localUpdateWorker;
        }



        private void waitUntilUserCloseUpdatingProgram()
        {
            // Creating and at once releasing the named mutex only tests for it: createdNew is true
            // when no other process holds it open, and that ends the wait.
            while (true)
            {
                bool isMutexCreatedNew = false;
                using (Mutex mutex = new Mutex(false, SharedNames.ProgramWorkMutexName, out isMutexCreatedNew))
                {}

                if (isMutexCreatedNew)
                    return;

                // The question runs on the UI thread and blocks this worker; any answer but Retry
                // aborts the whole update with ActionAbortedException.
                DialogResult res = DialogResult.Cancel; 
                this.Invoke((MethodInvoker)(() =>
                {
                    res = MessageBox.Show(this, "Пожалуйста, закройте обновляемую программу", "Обновление", MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation);
                }));


                if (res != DialogResult.Retry)
                    throw new ActionAbortedException("Пользователь отказался от закрытия обновляемой программы");
            }

        }



        /// <summary>
        /// Progress values 0 to 5 are step numbers, not percentages, and drive the checkboxes in
        /// ProgressChanged. Every exception, including a conflict found after either Prepare, is
        /// stored in e.Result rather than rethrown, so RunWorkerCompleted reads e.Result instead of
        /// e.Error.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                backgroundWorker.ReportProgress(0);

                waitUntilUserCloseUpdatingProgram();

                setNetWorker();

                Updater.PrepareInfo prepareInfo = _updateManager.Prepare();

                if (prepareInfo.IsConflictExists)
                    throw new Exception("Ошибка при подготовке файлов к обновлению");





                backgroundWorker.ReportProgress(1);

                _updateManager.DoUpdate();





                backgroundWorker.ReportProgress(2);
                setLocalWorker();

                backgroundWorker.ReportProgress(3);
                prepareInfo = _updateManager.Prepare();

                if (prepareInfo.IsConflictExists)
                    throw new Exception("Ошибка при подготовке файлов к обновлению");





                backgroundWorker.ReportProgress(4);
                _updateManager.DoUpdate();

                // Commit runs only after both passes have succeeded.
                _updateManager.CommitUpdates();

                backgroundWorker.ReportProgress(5);
                _isUpdateCompleteSuccess = true;
                _formCanClose = true;
            }
            catch (Exception ex)
            {
                e.Result = ex;
            }
        }



        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Closing is allowed from here on, whatever the outcome. A user abort gets a short
            // message and any other error gets the error dialog; both end the application without
            // starting the main program.
            _formCanClose = true;
            Exception exeption = e.Result as Exception;
            if (exeption != null)
            {
                if (exeption is ActionAbortedException)
                {
                    this.Invoke((MethodInvoker)(() =>
                    {
                        MessageBox.Show(this, "Процедура обновления была прервана пользователем.", "Обновление - " + ApplicationInfo.ApplicationDescription);
                    }));
                }
                else
                {
                    this.Invoke((MethodInvoker)(() =>
                    {
                        FrmErrorInfo.Show(exeption, this);
                    }));
                }
                
                
                Application.Exit();
                return;
            }

            // On success the spinner is hidden, the user is told, and the main program is started
            // before exit; a failed start is only reported.
            loadingCircle1.Visible = false;
            MessageBox.Show(this, string.Format("Обновление программы {0} прошло успешно.", ApplicationInfo.ApplicationDescription), "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            
            try
            {
                Process.Start(Program.GetPathToMainExeFile());
            }
            catch (Exception ex)
            {
                FrmErrorInfo.Show(ex, this);
            }
            
            Application.Exit();
        }



        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            int vMargin = 5;
            int hMargin = 5;



            // Each step marks the previous checkbox done and the current one in progress, and
            // moves the spinner 5 pixels up and left of it; e.g. step 2 checks box 2, sets box 3
            // to indeterminate and puts the spinner at (2, 62).
            switch (e.ProgressPercentage)
            {
                case 0:
                    chbStep1.CheckState = CheckState.Indeterminate;
                    loadingCircle1.Top = chbStep1.Top - vMargin;
                    loadingCircle1.Left = chbStep1.Left - hMargin;
                    break;


                case 1:
                    chbStep1.CheckState = CheckState.Checked;
                    chbStep2.CheckState = CheckState.Indeterminate;
                    loadingCircle1.Top = chbStep2.Top - vMargin;
                    loadingCircle1.Left= chbStep2.Left - hMargin; 
                    break;


                case 2:
                    chbStep2.CheckState = CheckState.Checked;
                    chbStep3.CheckState = CheckState.Indeterminate;
                    loadingCircle1.Top = chbStep3.Top - vMargin;
                    loadingCircle1.Left = chbStep3.Left - hMargin;
                    break;


                case 3:
                    chbStep3.CheckState = CheckState.Checked;
                    chbStep4.CheckState = CheckState.Indeterminate;
                    loadingCircle1.Top = chbStep4.Top - vMargin;
                    loadingCircle1.Left = chbStep4.Left - hMargin;
                    break;


                case 4:
                    chbStep4.CheckState = CheckState.Checked;
                    chbStep5.CheckState = CheckState.Indeterminate;
                    loadingCircle1.Top = chbStep5.Top - vMargin;
                    loadingCircle1.Left = chbStep5.Left - hMargin;
                    // From step 4 on, Cancel is disabled, so the final copy and commit cannot be
                    // interrupted from the button.
                    btnCancel.Enabled = false;
                    break;


                case 5:
                    chbStep5.CheckState = CheckState.Checked;
                    loadingCircle1.Top = chbStep5.Top - vMargin;
                    loadingCircle1.Left = chbStep5.Left - hMargin;
                    break;
            }
        }




        private void Main_Load(object sender, EventArgs e)
        {
            run();
        }



        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Only asks the manager to cancel; the form stays open until the worker completes.
            cancelUpdateActions();
        }



        private void FrmUpdater_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = !_formCanClose;
        }
    }
}
