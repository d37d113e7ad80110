namespace UpdateManager.Updater.UpdateWorkers
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Net;
    using System.IO;
    using System.IO.Compression;
    using Tools;
    using Enums;
    using Exceptions;

    /// <summary>
    /// Обновление посредством получения информации об обновлениях из интернета
    /// с помощью web-service.
    /// </summary>
    public class NetworkUpdateWorker : IUpdateWorker, ICancelable, WebProxyManager.ICancelState
    {
        #region Properties
        /// <summary>
        /// Gets web-service.
        /// </summary>
        public ApplicationUpdateServiceWrapper UpdateService
        {
            get { return _updateService; }
        }

        /// <summary>
        /// Возвращает/Задает имя приложения
        /// </summary>
        public string ApplicationName
        {
            get { return _applicationName; }
            set { _applicationName = value; }
        }

        /// <summary>
        /// Возвращает/Задает имя исполняемого файла обновляемого приложения
        /// </summary>
        public string ApplicationExeFile
        {
            get { return _applicationExeFile; }
            set { _applicationExeFile = value; }
        }

        /// <summary>
        /// Проверяем, не было ли отмены операции, и генерируем исключение, если
        /// была такая отмена.
        /// </summary>
        private void checkCancelPending()
        {
            // Если была отмена - генерируем исключение
            if (CancelPending) throw new ActionAbortedException("Операция была прервана пользователем");
        }

        /// <summary>
        /// Проверяет, существует ли обновление данного приложения.
        /// </summary>
        /// <returns>Если обновление есть, возвращается true,
        /// иначе - false</returns>
        public bool IsUpdateExist()
        {
            _cancelPending = false;

            // Получаем версию обновления
            object updateVersionObj;
            
            // Проверяем, не было ли отмены операции
            checkCancelPending();

            updateVersionObj = GetUpdateVersion();
            
            // Проверяем, не было ли отмены операции
            checkCancelPending();

            // Если ответ "не существует" - выходим
            if (updateVersionObj == null) return false;

            // Получаем са информацию об обновлении
            _updateInfo = _updateService.GetUpdateInfo(ApplicationName);
            
            // Проверяем, не было ли отмены операции
            checkCancelPending();

            // Если была получена не нулевая строка, нормализуем переводы строки
            if (!string.IsNullOrEmpty(_updateInfo))
                _updateInfo = _updateInfo.Replace("\n", "\r\n");

            _updateVersion = updateVersionObj.ToString().Trim();

            if (string.IsNullOrEmpty(_updateVersion) || _updateVersion.Equals("not found", StringComparison.InvariantCultureIgnoreCase))
                throw new Exception("На сервере нет обновлении для данной программы.");

            return VersionComparer.Compare(_updateVersion, GetCurrentVersion()) > 0;
        }

        private Version GetAssemblyVersion(string fileName)
        {
            return AssemblyName.GetAssemblyName(fileName).Version;
        }

        /// <summary>
        /// Возвращает текущую версию
        /// </summary>
        public string CurrentVersion
        {
            get
            {
                if (File.Exists(ApplicationExeFile))
                {
                    return GetAssemblyVersion(ApplicationExeFile).ToString();
                }
                else
                    return "0.0.0.0";
            }
        }

        /// <summary>
        /// Возвращает текущую версию
        /// </summary>
        /// <returns>Строка с текущей версией обновляемого приложения</returns>
        public virtual string GetCurrentVersion() { return CurrentVersion; }

        /// <summary>
        /// Возвращает список файлов обновления
        /// </summary>
        /// <returns>Список файлов обновления</returns>
        public List<UpdateFileInfo> GetFileList()
        {
            _cancelPending = false;

            List<UpdateFileInfo> resultList = new List<UpdateFileInfo>();

            // Проверяем, не было ли отмены операции
            checkCancelPending();

            ApplicationUpdateService.UpdateFileInfo[] fileInfos =
                _updateService.GetFileList(ApplicationName);

            // Проверяем, не было ли отмены операции
            checkCancelPending();

            // !!! В конец списка добавляем текущий исполняемый файл !!!
            for (int i = 0; i < fileInfos.Length; i++)
            {
                // Если имя файла совпадает с ApplicationExeFile - значит, это текущий исполняемый файл, перемещаем его в конец списка
                if (fileInfos[i].FileName.Equals(ApplicationExeFile, StringComparison.InvariantCultureIgnoreCase))
                {
                    ApplicationUpdateService.UpdateFileInfo tmp = fileInfos[i];
                    fileInfos[i] = fileInfos[fileInfos.Length - 1];
                    fileInfos[fileInfos.Length - 1] = tmp;
                    break;
                }
            }

            for (int i = 0; i < fileInfos.Length; i++)
            {
                UpdateFileInfo updateFileInfo = new UpdateFileInfo();

                updateFileInfo.FileID = fileInfos[i].FileID;
                updateFileInfo.FileName = fileInfos[i].FileName;
                updateFileInfo.Hash = fileInfos[i].Hash;
                updateFileInfo.OverrideMode = fileInfos[i].OverrideMode == ApplicationUpdateService.FileOverrideMode.Always ? FileOverrideMode.Always : FileOverrideMode.HashMismatch;
                updateFileInfo.Path = fileInfos[i].Path;

                resultList.Add(updateFileInfo);
            }
            
            return resultList;
        }

        /// <summary>
        /// Возвращает файл с указанным ID
        /// </summary>
        /// <param name="fileID">ID файла</param>
        /// <returns>Непосредственно сам файл</returns>
        public byte[] GetFile(object fileID)
        {
            _cancelPending = false;
            string url = _updateService.GetFileUrl(fileID.ToString());

            _fileDownloader.Proxy = _updateService.Proxy;
            string tempPath = GetSuperTempPath();
            _fileDownloader.Download(url, tempPath);

            using (FileStream fs_in = new FileStream(_fileDownloader.DownloadingTo, FileMode.Open))
                using (FileStream fs_out = new FileStream(_fileDownloader.DownloadingTo + ".out", FileMode.Create))
                using (DeflateStream inStream = new DeflateStream(fs_in, CompressionMode.Decompress, true))
                {
                    CopyStream(inStream, fs_out);
                }

            byte[] data = File.ReadAllBytes(_fileDownloader.DownloadingTo + ".out");
            // Скачанный и распакованный файлы больше не нужны - удаляем их вместе с временной папкой
            Directory.Delete(tempPath, true);
            return data;
        }

        /// <summary>
        /// Копирует данные из одного потока в другой
        /// </summary>
        /// <param name="from">Поток источник</param>
        /// <param name="to">Поток пункт назначения</param>
        public static void CopyStream(Stream from, Stream to)
        {
            byte[] buffer = new byte[32768]; // Размер буфера при считывании данных из from
            while (true)
            {
                int amt = from.Read(buffer, 0, buffer.Length);
                if (amt <= 0)
                    return;
                to.Write(buffer, 0, amt);
            }
        }

        #region network thing
        /// <summary>
        /// Возвращает/Задает прокси для доступа к сети
        /// </summary>
        public IWebProxy Proxy
        {
            get { return _updateService.Proxy; }
            set { _updateService.Proxy = value; }
        }
        /// <summary>
        /// Возвращает последюю актуальную версию обновления 
        /// в данный момент на сервере
        /// </summary>
        /// <returns>Последяя версия обновления в виде строки</returns>
        public virtual string GetUpdateVersion()
        {
            return _updateService.GetUpdateVersion(ApplicationName);
        }
        #endregion
        #endregion

        /// <summary>
        /// Возвращает информацию об обновлении
        /// </summary>
        public string UpdateInfo
        {
            get { return _updateInfo; }
        }

        /// <summary>
        /// Возвращает версию обновления
        /// </summary>
        public string UpdateVersion
        {
            get { return _updateVersion; }
        }

        #region Cancon interface

        /// <summary>
        /// Отмена текущей операции
        /// </summary>
        public void Cancel()
        {
            _cancelPending = true;
            _updateService.Abort();
            _fileDownloader.Cancel();
        }

        /// <summary>
        /// Была ли отмена
        /// </summary>
        public bool CancelPending
        {
            get { return _cancelPending; }
        }

        #endregion

        /// <summary>
        /// Gets super temp path
        /// </summary>
        /// <returns></returns>
        private string GetSuperTempPath()
        {
            // Путь к папке, во временной папке Windows
            string tempDirName = Path.GetRandomFileName();
            string tempDirAbsolutePath = Path.Combine(Path.GetTempPath(), tempDirName);
            
            // Если папка существует - удаляем её (она там оказалась в случае краха)
            if (Directory.Exists(tempDirAbsolutePath)) Directory.Delete(tempDirAbsolutePath);

            Directory.CreateDirectory(tempDirAbsolutePath);
            return tempDirAbsolutePath;
        }

        #region Fields
        private readonly ApplicationUpdateServiceWrapper _updateService = new ApplicationUpdateServiceWrapper();
        private string _applicationName = "";
        private string _updateInfo = "";
        private string _updateVersion = "1.0.0.0";
        private string _applicationExeFile = "";
        private readonly FileDownloader _fileDownloader = new FileDownloader();
        private bool _cancelPending = false;
        #endregion
    }

}
