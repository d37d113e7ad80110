/*
 * Serves updates from a local folder: WorkFolder holds the new files and an Update.inf text file
 * whose content is the offered version. IsUpdateExist compares that text with CurrentVersion.
 * GetFileList turns every file under WorkFolder into an entry keyed by its relative path, and
 * GetFile reads the bytes back by that key. WorkFolder starts null, so it must be set before these
 * calls.
 */
using System.Collections.Generic;
using System.IO;
using UpdateManager.Updater.Enums;

namespace UpdateManager.Updater.UpdateWorkers
{
    public class LocalUpdateWorker : IUpdateWorker
    {

        private string _applicationName = "";
        private string _workFolder = null;
        private string _currentVersion = "0.0.0.0";
        private string _applicationExeFile = "";

        public string ApplicationName
        {
            get { return _applicationName; }
            set { _applicationName = value; }
        }

        public string ApplicationExeFile
        {
            set { _applicationExeFile = value; }
            get { return _applicationExeFile;  }
        }

        public bool IsUpdateExist()
        {
            object val = GetUpdateVersion();
            // Null means WorkFolder has no Update.inf, so there is no update.
            if (val == null)
                return false;

            // Trim drops whitespace around the file text, such as a trailing newline.
            return VersionComparer.Compare(val.ToString().Trim(), GetCurrentVersion()) > 0;
        }

        public string CurrentVersion
        {
            get { return _currentVersion; }
            set { _currentVersion = value; }
        }

        public virtual string GetCurrentVersion()
        {
            return CurrentVersion;
        }

        public List<UpdateFileInfo> GetFileList()
        {
            List<UpdateFileInfo> fileList = new List<UpdateFileInfo>();
            string[] files = Directory.GetFiles(WorkFolder, "*", SearchOption.AllDirectories);
            //Move the main file to the end of the list
            for (int i = 0; i < files.Length; i++)
            {
                // Exact match on WorkFolder joined with ApplicationExeFile; that file swaps with
                // the last one, e.g. [a, app.exe, b] becomes [a, b, app.exe].
                if (files[i] == Path.Combine(WorkFolder, ApplicationExeFile))
                {
                    string t = files[i];
                    files[i] = files[files.Length - 1];
                    files[files.Length - 1] = t;
                    break;
                }
            }
            for (int j = 0; j < files.Length; j++)
            {
                UpdateFileInfo fileInfo = new UpdateFileInfo();
                // With WorkFolder C:\Upd, the file C:\Upd\lib\a.dll gives the ID "lib\a.dll" and
                // the Path "lib"; a top-level file gets an empty Path.
                fileInfo.FileID = files[j].Replace(WorkFolder, "").Trim(Path.DirectorySeparatorChar);
                fileInfo.FileName = Path.GetFileName(files[j]);
                fileInfo.Path = Path.GetDirectoryName(fileInfo.FileID.ToString());
                // Local entries carry no hash, so every file is overwritten.
                fileInfo.Hash = 0;
                fileInfo.OverrideMode = FileOverrideMode.Always;
                fileList.Add(fileInfo);
            }
            return fileList;
        }

        public string WorkFolder
        {
            get { return _workFolder; }
            set { _workFolder = value; }
        }

        public byte[] GetFile(object fileID)
        {
            // fileID is the relative path from GetFileList, joined back onto WorkFolder.
            string realPath = Path.Combine(WorkFolder, fileID.ToString());
            return File.ReadAllBytes(realPath);
        }

        public virtual string GetUpdateVersion()
        {
            if (File.Exists(Path.Combine(WorkFolder, "Update.inf")))
                return File.ReadAllText(Path.Combine(WorkFolder, "Update.inf"));
            return null;
        }

    }
}
