namespace UpdateManager.Updater
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Информация, полученная при подготовке к установке обновления
    /// </summary>
    public class PrepareInfo
    {
        /// <summary>
        /// The parameterless constructor leaves both lists empty, while the two-argument
        /// constructor stores the given list reference, which may be null.
        /// </summary>
        private List<ConflictedFile> _conflictedFiles = new List<ConflictedFile>();
        /// <summary>
        /// This flag is set independently and is not derived from ConflictedFiles, so the two can
        /// disagree.
        /// </summary>
        private bool _isConflictExists = false;
        /// <summary>
        /// Neither constructor sets this list, so it starts empty unless it is replaced through the
        /// setter.
        /// </summary>
        private List<Exception> _exceptions = new List<Exception>();

        /// <summary>
        /// Конструктор...
        /// </summary>
        public PrepareInfo()
        {
        }

        /// <summary>
        /// Конструктор, позволяющий задать свойства
        /// </summary>
        /// <param name="isConflictExists">Is there a conflict?</param>
        /// <param name="conflictedFiles">Conflicted files</param>
        public PrepareInfo(bool isConflictExists, List<ConflictedFile> conflictedFiles)
        {
            _isConflictExists = isConflictExists;
            _conflictedFiles = conflictedFiles;
        }

        /// <summary>
        /// Возвращает/Задает список конфликтующих файлов
        /// </summary>
        public List<ConflictedFile> ConflictedFiles
        {
            get { return _conflictedFiles; }
            set { _conflictedFiles = value; }
        }
        
        /// <summary>
        /// Возвращает/Задает была обнаружена ошибка конфликта или нет
        /// </summary>
        public bool IsConflictExists
        {
            get { return _isConflictExists; }
            set { _isConflictExists = value; }
        }

        /// <summary>
        /// Возвращает/Задает список возникших при подготовке исключений
        /// </summary>
        public List<Exception> Exceptions
        {
            get { return _exceptions; }
            set { _exceptions = value; }
        }
    }

    /// <summary>
    /// Информация о конфликтующем файле
    /// </summary>
    public class ConflictedFile
    {
        /// <summary>
        /// Both fields default to empty strings, so a ConflictedFile built without arguments
        /// returns no null until a setter or constructor passes one.
        /// </summary>
        private string _fileName = "";
        private string _lockingProcess = "";

        /// <summary>
        /// Конструктор без параметров
        /// </summary>
        public ConflictedFile()
        {
        }

        /// <summary>
        /// Конструктор с заданием параметров
        /// </summary>
        /// <param name="fileName">Field fileName description</param>
        /// <param name="lockingProcess">Field lockingProcess description</param>
        public ConflictedFile(string fileName, string lockingProcess)
        {
            _fileName = fileName;
            _lockingProcess = lockingProcess;
        }

        /// <summary>
        /// Возвращает/Задает имя файла
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        /// <summary>
        /// Возвращает/Задает информацию о блокирующем процессе
        /// </summary>
        public string LockingProcess
        {
            get { return _lockingProcess; }
            set { _lockingProcess = value; }
        }
    }
}
