using System;
using System.Collections.Generic;

using ReportContentManaging.Report.DataManager;
using ReportContentManaging.Report.GlobalData;
using ReportContentManaging.Report.ItemsTree;

namespace ReportContentManaging.Report
{
    /// <summary>
    /// Содержит содержимое отчета
    /// </summary>
    public class ReportContentManager : IDisposable
    {
        private readonly DataManagerBase _dataManager;
        private readonly ReportSystemInfo _reportSystemInfo;
        private readonly GlobalVariables _globalVars;
        private readonly NodeTree _nodeTree;

        /// <summary>
        /// Order matters: SaveAll saves in the order the parts were attached in the constructor.
        /// </summary>
        private readonly List<IPersistentData> _persistents = new List<IPersistentData>();

        /// <summary>
        /// Конструктор для чтения / записи
        /// </summary>
        /// <param name="reportFile">Имя файла отчета</param>
        public ReportContentManager(string reportFile)
            : this(reportFile, false)
        {
        }

        /// <summary>
        /// Конструктор с возможностью указания только для чтения
        /// </summary>
        /// <param name="reportFile">Имя файла отчета</param>
        /// <param name="forceReadonly">true - режим только для чтения</param>
        public ReportContentManager(string reportFile, bool forceReadonly)
            :this(new IonicZipDataManager(reportFile, forceReadonly))
        { 
        }

        /// <summary>
        /// Конструктор по умолчанию (только для чтения)
        /// </summary>
        /// <param name="dataManager">Менеджер данных отчета</param>
        public ReportContentManager(DataManagerBase dataManager)
        {
            // Constructing attaches system info, global variables and the node tree to the data
            // manager, in that order.
            _dataManager = dataManager;

            _persistents.Add(
                _reportSystemInfo = ReportSystemInfo.AttachTo(_dataManager));

            _persistents.Add(
                _globalVars = GlobalVariables.AttachTo(_dataManager));

            _persistents.Add(
                _nodeTree = NodeTree.AttachTo(dataManager));
        }

        /// <summary>
        /// Менеджер содержимого отчета
        /// </summary>
        public DataManagerBase DataManager
        {
            get { return _dataManager; }
        }

        /// <summary>
        /// Системная информация
        /// </summary>
        public ReportSystemInfo ReportSystemInfo
        {
            get { return _reportSystemInfo; }
        }

        /// <summary>
        /// Доступ к глобальным переменным
        /// </summary>
        public GlobalVariables GlobalVars
        {
            get { return _globalVars; }
        }
        
        /// <summary>
        /// Доступ к дереву нод
        /// </summary>
        public NodeTree NodeTree
        {
            get { return _nodeTree; }
        }

        /// <summary>
        /// Сохранить содержимое отчета (только в случае, если отчет открыт на запись
        /// </summary>
        public void SaveAll()
        {
            // In read-only mode nothing is saved and no part is called.
            if (DataManager.IsReadonly) return;

            foreach (IPersistentData data in _persistents)
            {
                data.Save();
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Освобождение ресурсов при закрытии отчета
        /// </summary>
        public void Dispose()
        {
            // Closing always saves first when the report is writable. If Save throws, the data
            // manager is still disposed and the exception goes on.
            try
            {
                SaveAll();
            }
            finally
            {
                // The data manager is disposed only when it implements IDisposable.
                if (DataManager is IDisposable)
                    ((IDisposable)DataManager).Dispose();
            }
        }

        #endregion
    }
}
