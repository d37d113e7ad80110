/*
 * Shared updater contracts: the worker interface that update sources implement, the file entry
 * they return, and the action and overwrite enums. GetFile takes the FileID that GetFileList put
 * on an entry.
 */
using System.Collections.Generic;
using UpdateManager.Tools;
using UpdateManager.Updater;
using UpdateManager.Updater.Enums;
using UpdateManager.Updater.UpdateWorkers;
using WebProxyManager;

namespace UpdateManager.Tools
{
    public delegate void DownloadProgressHandler(object sender, DownloadEventArgs e);
}



namespace UpdateManager.Updater
{
    public interface IUpdateWorker
    {
        bool IsUpdateExist();
        /// <summary>
        /// The key is typed object so each worker picks its own kind; LocalUpdateWorker uses a
        /// relative path string.
        /// </summary>
        byte[] GetFile(object fileID);
        List<UpdateFileInfo> GetFileList();
        string GetCurrentVersion();
        string GetUpdateVersion();
    }

    /// <summary>
    /// Файл обновления: ИД у источника, имя, относительный путь, хеш (CRC32 + 1) и режим перезаписи.
    /// </summary>
    public class UpdateFileInfo
    {
        public object FileID { get; set; }
        public string FileName { get; set; }
        public string Path { get; set; }
        public long Hash { get; set; }
        public FileOverrideMode OverrideMode { get; set; }
    }
}

namespace UpdateManager.Updater.Enums
{
    public enum ActionType
    {
        FileCheck,
        FileCopy,
        ConflictFind,
        Other
    }

    public enum FileOverrideMode
    {
        Always,
        HashMismatch
    }
}

namespace UpdateManager.Updater.UpdateWorkers
{
    public interface ICancelable : ICancelState
    {
        void Cancel();
    }
}
