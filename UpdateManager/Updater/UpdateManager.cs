using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using UpdateManager.Updater.EventArgs;
using UpdateManager.Updater.Exceptions;
using UpdateManager.Updater.Enums;
using UpdateManager.Updater.UpdateWorkers;
using WebProxyManager;

namespace UpdateManager.Updater
{
    /// <summary>
    /// Класс, предоставляющий функции обновления.
    /// </summary>
    public class UpdateManager : ICancelState, IDisposable
    {
        /// <summary>
        /// Делегат обработчика изменения текущего действия.
        /// </summary>
        public delegate void OnActionChanged(object sender, ActionChangedEventArgs e);
        /// <summary>
        /// Наступает при изменении текущего действия во время обновления.
        /// </summary>
        public event OnActionChanged UpdateActionChanged;
        /// <summary>
        /// Наступает при изменении текущего действия во время подготовки.
        /// </summary>
        public event OnActionChanged PrepareActionChanged;
        /// <summary>
        /// Делегат обработчика наступления конфликта во время процесса обновления.
        /// </summary>
        public delegate void ConflictDetectedHandler(object sender, ConflictDetectedEventArgs e);
        /// <summary>
        /// Наступает при обнаружении конфликта во время процесса обновления.
        /// </summary>
        public event ConflictDetectedHandler ConflictDetected;

        private IUpdateWorker _worker = null;
        private string _workFolder = null;
        private string _copyUpdateFolder = null;
        private List<UpdateFileInfo> _fileList = null;
        private bool _cancelPending = false;

        #region Свойства
        /// <summary>
        /// Возвращает или задаёт рабочий объект, который будет использоваться для обновления.
        /// </summary>
        public IUpdateWorker Worker
        {
            get { return _worker; }
            set { _worker = value; }
        }
        #endregion
        #region Вспомогательные функции
        private void firePrepareActionChanged(ActionType actionType, string pathToFile)
        {
            if (PrepareActionChanged != null)
                PrepareActionChanged(this, new ActionChangedEventArgs(actionType, pathToFile));            
        }
        /// <summary>
        /// Returns null when nobody handles the event, so callers treat null as "no answer".
        /// </summary>
        private ConflictDetectedEventArgs fireConflictDetected(string fileName, Exception ex, DialogResult dialogResult)
        {
            if (ConflictDetected != null)
            {
                ConflictDetectedEventArgs e = new ConflictDetectedEventArgs(fileName, ex, dialogResult);
                ConflictDetected(this, e);
                return e;
            }
            return null;
        }

        private static void checkIsFileBusy(string pathToFile)
        {            
            if (File.Exists(pathToFile))
            {

                // Opening for write without sharing throws an IOException if another process holds
                // the file; nothing is written. A missing file counts as free.
                using (new FileStream(pathToFile, FileMode.Open, FileAccess.Write)) //проверяем доступ к файлу (сработает исключение, если файл занят другим процессом
                {
                }
            }
        }

        void checkCancelPending()
        {
            if (CancelPending)
                throw new ActionAbortedException("Операция была прервана пользователем");
        }
        #endregion
        /// <summary>
        /// Подготавливает компонент <see cref="UpdateManager"/> к обновлению: получает список файлов, проверяет нет ли ошибок, вносит эти данные в <see cref="PrepareInfo"/> и возвращает этот объект.
        /// </summary>
        /// <returns>Информация о подготовке к обновлению.</returns>
        public PrepareInfo Prepare()
        {
            // Resetting here drops any Cancel issued before the call.
            _cancelPending = false;

            checkCancelPending();
            _fileList = _worker.GetFileList();
            
            PrepareInfo prepareInfo = new PrepareInfo();
            for (int i = 0; i < _fileList.Count; i++)
            {
                string originalPath = GetOriginalFilePath(_fileList[i]);
                
                checkCancelPending();
                firePrepareActionChanged(ActionType.FileCheck, _fileList[i].FileName);

                checkCancelPending();
                try
                {
                    checkIsFileBusy(originalPath);
                }
                catch(Exception ex)
                {
                    firePrepareActionChanged(ActionType.ConflictFind, _fileList[i].FileName);

                    prepareInfo.Exceptions.Add(ex);
                    ConflictedFile cf = new ConflictedFile();
                    cf.FileName = originalPath;
                    try
                    {
                        // Failing to find the locking process is recorded but does not stop the
                        // check.
                        cf.LockingProcess = GetFileLockingProcessName(originalPath);
                    }
                    catch (Exception eGetProcessName)
                    {
                        prepareInfo.Exceptions.Add(eGetProcessName);
                    }
                    checkCancelPending();
                    ConflictDetectedEventArgs e1 = fireConflictDetected(cf.FileName, new Exception("Файл занят другим приложением."),
                                                                        DialogResult.Retry);
                    // Without a subscriber the exception stays in prepareInfo and checking moves
                    // on to the next file.
                    if (e1 == null)
                        continue;

                    switch (e1.DialogResult)
                    {
                        case DialogResult.Retry:
                            // Retry checks the same file again.
                            i--;
                            break;
                        case DialogResult.Cancel:
                        case DialogResult.Abort:
                            throw new ActionAbortedException(string.Format("Файл \"{0}\" занят другим приложением.", cf.FileName), ex);
                        default:
                            Debug.Assert(false);
                            break;
                    }
                }
                // Scanning stops at the first conflict that prepareInfo reports.
                if (prepareInfo.IsConflictExists)
                    break;
            }
            return prepareInfo;
        }

        private static string GetFileLockingProcessName(string fileName)
        {
            Process[] processes = Process.GetProcesses();
            for (int i = 0; i < processes.Length; i++)
            {
                // Reading Modules of some processes throws, for instance on access denied; such
                // processes are skipped.
                try
                {
                    for (int j = 0; j < processes[i].Modules.Count; j++)
                    {
                        // Only processes that have the file loaded as a module are found. For any
                        // other kind of lock the result stays null.
                        if (processes[i].Modules[j].FileName.ToLower() == fileName.ToLower())
                        {
                            return processes[i].ProcessName;
                        }
                    }

                }
                catch
                {
                }
            }
            return null;
        }
        /// <summary>
        /// Возвращает путь, получаемый после обновления.
        /// Если файл уже существует, то он перезаписывается.
        /// Для сообщения о конфликтах, работы с блокировками файлов и других операциях нужно использовать его, а не другие пути для файла.
        /// </summary>
        /// <param name="fileInfo">Информация о файле.</param>
        /// <returns>Путь к файлу после обновления.</returns>
        public string GetOriginalFilePath(UpdateFileInfo fileInfo)
        {
            return combineInsideFolder(WorkFolder, fileInfo);
        }

        private static string combineInsideFolder(string folder, UpdateFileInfo fileInfo)
        {
            // An empty Path means the file sits directly in the folder.
            string relativePath = fileInfo.Path == "" ? fileInfo.FileName : fileInfo.Path + "\\" + fileInfo.FileName;
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            string fullPath = Path.GetFullPath(Path.Combine(basePath, relativePath));
            string prefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
            // The prefix ends with a separator so that a sibling such as "C:\AppOld" does not pass
            // as inside "C:\App". A Path like "..\x", or a rooted Path, resolves outside the
            // folder and is rejected here.
            if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException(string.Format("Путь к файлу \"{0}\" выходит за пределы каталога \"{1}\".", relativePath, basePath));
            // The result is built from the folder as given, not from the normalized full path, so
            // a relative folder yields a relative path.
            return Path.Combine(folder, relativePath);
        }
        /// <summary>
        /// Возвращает путь к копии файла, скачанного при обновлении. 
        /// Если файл уже существует, то он перезаписывается. 
        /// Для работы в режиме конфликтов лучше использовать метод <see cref="GetOriginalFilePath"/>.
        /// </summary>
        /// <param name="fileInfo">Информация о файле.</param>
        /// <returns>Путь к файлу, скачанному при обновлении.</returns>
        public string GetCopyUpdateFilePath(UpdateFileInfo fileInfo)
        {
            return combineInsideFolder(CopyUpdateFolder, fileInfo);            
        }

        private static long getFileHash(string fileName)
        {
            global::UpdateManager.Communication.IO.Tools.CRCTool crctool = new global::UpdateManager.Communication.IO.Tools.CRCTool();
            crctool.Init(global::UpdateManager.Communication.IO.Tools.CRCTool.CRCCode.CRC32);
            // One is added to the CRC, so the stored flHash values must be computed the same way
            // for an unchanged file to match.
            return Convert.ToInt64(crctool.GetFastCRCTableCheckSum(fileName) + 1);
        }

        private void fireUpdateActionChanged(ActionType actionType, string pathToFile)
        {
            if (UpdateActionChanged != null)
                UpdateActionChanged(this, new ActionChangedEventArgs(actionType, pathToFile));
            
        }
        /// <summary>
        /// Загружает файлы и проверяет конфликты при перезаписи.
        /// </summary>
        public void DoUpdate()
        {
            // Resetting here drops any Cancel issued before the call. _fileList is set only by
            // Prepare, so Prepare must run first.
            _cancelPending = false;

            checkCancelPending();
            for (int i = 0; i < _fileList.Count; i++)
            {
                try
                {
                    string originalPath = GetOriginalFilePath(_fileList[i]);
                    byte[] fileData = null;
                    
                    #region определение того, копировать ли файл?
                    checkCancelPending();
                    fireUpdateActionChanged(ActionType.FileCheck, originalPath);

                    #region проверка файла на совпадение с существующим
                    checkCancelPending();
                    // The file is downloaded when overwriting is unconditional or the file is
                    // missing. Otherwise it is downloaded only when the local CRC differs from the
                    // listed hash.
                    if (_fileList[i].OverrideMode == FileOverrideMode.Always || !File.Exists(originalPath))
                    {
                        checkCancelPending();
                        fireUpdateActionChanged(ActionType.FileCopy, originalPath);

                        checkCancelPending();
                        fileData = _worker.GetFile(_fileList[i].FileID);

                        checkCancelPending();
                    }
                    else 
                    {
                        long hash = getFileHash(originalPath);
                        if (hash != _fileList[i].Hash)
                        {
                            checkCancelPending();
                            fireUpdateActionChanged(ActionType.FileCopy, originalPath);

                            checkCancelPending();
                            fileData = _worker.GetFile(_fileList[i].FileID);
                            
                            checkCancelPending();
                        }
                    }                    
                    #endregion
                    #endregion
                    #region копирование файла
                    if (fileData != null)
                    {
                        // Path may name nested directories, so missing subfolders of the copy
                        // folder are created first.
                        if (!Directory.Exists(Path.GetDirectoryName(GetCopyUpdateFilePath(_fileList[i]))))
                            Directory.CreateDirectory(Path.GetDirectoryName(GetCopyUpdateFilePath(_fileList[i]))); 
                        
                        checkCancelPending();
                        string copyPath = GetCopyUpdateFilePath(_fileList[i]);
                        File.WriteAllBytes(copyPath, fileData);
                        // The copy stays open with FileShare.Read until CommitUpdates or Dispose.
                        // Other processes can read it but cannot change or delete it.
                        lockFile(copyPath);

                        checkCancelPending();
                    }
                    #endregion
                }
                catch (ActionAbortedException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    ConflictDetectedEventArgs e1 = fireConflictDetected(_fileList[i].FileName, ex, DialogResult.Retry);
                    if (e1 == null)
                        throw;
                    switch (e1.DialogResult)
                    {
                        case DialogResult.Retry:
                            // Retry repeats the same file. The loop keeps going for as long as the
                            // handler answers Retry.
                            i--;
                            break;
                        case DialogResult.Cancel:
                        case DialogResult.Abort:
                            throw new ActionAbortedException(_fileList[i].FileName, ex);
                        default:
                            Debug.Assert(false);
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Задаёт рабочий каталог программы, для которой производится обновление.
        /// </summary>
        public string WorkFolder
        {
            // Without an explicit value the folder of the running executable is used.
            get { return _workFolder ?? Application.StartupPath; }
            set { _workFolder = value;  }
        }
        /// <summary>
        /// Задаёт каталог, в котором следует размещать скопированные файлы.
        /// Если не задан, используется WorkFolder.
        /// </summary>
        public string CopyUpdateFolder
        {
            // When unset, downloaded copies are written over the originals in WorkFolder.
            get { return _copyUpdateFolder ?? WorkFolder; }
            set { _copyUpdateFolder = value; }
        }

        #region Отмена операций
        /// <summary>
        /// Выставляет свойство <see cref="CancelPending"/> в true.
        /// Если используемый объект-обработчик обновлений также реализует интерфейс <see cref="global::UpdateManager.Updater.UpdateWorkers.ICancelable"/>, его отмена также поднимается.
        /// </summary>
        /// <remarks>
        /// Отменить обновление без выполнения Commit нельзя, потому что по регламенту, если файл попал в каталог обновлений, значит он скопирован и готов к установке.
        /// </remarks>
        public void Cancel()
        {
            // The flag is only polled between steps. A worker that implements ICancelable is
            // cancelled as well.
            _cancelPending = true;
            if (Worker != null && Worker is global::UpdateManager.Updater.UpdateWorkers.ICancelable)
                ((global::UpdateManager.Updater.UpdateWorkers.ICancelable)Worker).Cancel();
        }

        /// <summary>
        /// Показывает отменена операция или нет.
        /// </summary>
        public bool CancelPending
        {
            get { return _cancelPending; }
        }
        #endregion

        private readonly List<FileStream> _lockedFiles = new List<FileStream>();
        private void lockFile(string path)
        {
            FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            _lockedFiles.Add(fs);
        }
        private void unlockAllFiles()
        {
            foreach (FileStream fileStream in _lockedFiles)
            {
                fileStream.Dispose();
            }
            // Clearing lets CommitUpdates and Dispose both be called without disposing the same
            // streams twice.
            _lockedFiles.Clear();
        }
        /// <summary>
        /// Применение обновления и сброс кеша обновления.
        /// После завершения применения обновлений освобождаются заблокированные файлы.
        /// </summary>
        public void CommitUpdates()
        {
            unlockAllFiles();
        }

        /// <summary>
        /// Уничтожает компонент и освобождает заблокированные файлы.
        /// </summary>
        public void Dispose()
        {
            unlockAllFiles();
        }
    }
}
