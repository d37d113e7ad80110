/*
 * Root of the design-time storage. From one root directory it creates a manager for each kind of
 * stored element, each in its own fixed-name subdirectory. The report projects manager is given
 * the work controls manager, so that construction order must be kept. SaveAll calls Save on the
 * work controls, data designers, report projects and sections managers, in that order.
 */
using System;
using System.IO;
using ReportsDesign.Storage.ReportProject;
using ReportsDesign.Storage.References;
using ReportsDesign.Storage.WorkControlDataDesigners;
using ReportsDesign.Storage.WorkControls;
using ProjectFramework.Sections;

namespace ReportsDesign.Storage
{
	public class StorageManager
	{
		private const string WorkControlsDirectoryName = "WorkControls";
		private const string DataDesignersDirectoryName = "DataDesigners";
		private const string ReportProjectsDirectoryName = "ReportProjects";
		private const string ReportSectionsDirectoryName = "ReportSections";
		private const string ReferencesDirectoryName = "References";

		private readonly WorkControlsManager _workControlsManager;
		private readonly DataDesignersManager _dataDesignersManager;
		private readonly ReportProjectsManager _reportProjectsManager;
		private readonly ReportSectionsManager _reportSectionsManager;
		private readonly ReferencesManager _referencesManager;
		/// <summary>
		/// Starts empty but is always overwritten by the constructor, which rejects null or empty
		/// roots.
		/// </summary>
		private readonly string _storageRootDirectory = string.Empty;

		public string StorageRootDirectory { get { return _storageRootDirectory; } }

		/// <summary>
		/// These paths are combined from the root on each access; only the constructor uses them,
		/// to place each manager.
		/// </summary>
		private string WorkControlsDirectory { get { return Path.Combine(StorageRootDirectory, WorkControlsDirectoryName); } }
		private string DataDesignersDirectory { get { return Path.Combine(StorageRootDirectory, DataDesignersDirectoryName); } }
		private string ReportProjectsDirectory { get { return Path.Combine(StorageRootDirectory, ReportProjectsDirectoryName); } }
		private string ReportSectionsDirectory { get { return Path.Combine(StorageRootDirectory, ReportSectionsDirectoryName); } }
		private string ReferencesDirectory { get { return Path.Combine(StorageRootDirectory, ReferencesDirectoryName); } }

		public WorkControlsManager WorkControlsManager { get { return _workControlsManager; } }
		public DataDesignersManager DataDesignersManager { get { return _dataDesignersManager; } }
		public ReportProjectsManager ReportProjectsManager { get { return _reportProjectsManager; } }
		public ReportSectionsManager ReportSectionsManager { get { return _reportSectionsManager; } }
		public ReferencesManager ReferencesManager { get { return _referencesManager; } }

		public StorageManager(string storageRootDirectory)
		{
			// Null and empty roots both raise ArgumentNullException before any manager is created.
			if (String.IsNullOrEmpty(storageRootDirectory))
				throw new ArgumentNullException("storageRootDirectory");
			_storageRootDirectory = storageRootDirectory;
			_workControlsManager = new WorkControlsManager(WorkControlsDirectory);
			_dataDesignersManager = new DataDesignersManager(DataDesignersDirectory);
			// Takes the work controls manager assigned just above, so this line must stay after
			// that assignment.
			_reportProjectsManager = new ReportProjectsManager(ReportProjectsDirectory, WorkControlsManager);
			_reportSectionsManager = new ReportSectionsManager(ReportSectionsDirectory);
			_referencesManager = new ReferencesManager(ReferencesDirectory);
		}

		public void SaveAll()
		{
			// The saves run one after another; if one throws, the managers after it are not saved.
			WorkControlsManager.Save();
			DataDesignersManager.Save();
			ReportProjectsManager.Save();
			ReportSectionsManager.Save();
		}
	}
}
