/*
 * Root XML document of the storage. It holds keyed lists of report projects, work controls and
 * data designers, plus a plain list of work control groups. LoadFrom and SaveTo move the whole
 * object through XmlStorer on a stream the caller supplies. The collections are get-only and
 * created together with the object, so they are never null.
 */
using System.Collections.Generic;
using System.IO;
using PluginSdk.Persistance;
using ReportsDesign.Storage.ReportProject;
using ReportsDesign.Storage.WorkControlDataDesigners;
using ReportsDesign.Storage.WorkControls;
using PluginSdk.Tools;

namespace ReportsDesign.Storage
{
	public class StorageInfo
	{
		public KeyedList<ReportProjectInfo> ReportProjects { get { return _reportProjects; } }
		public KeyedList<WorkControlInfo> WorkControls { get { return _workControls; } }
		public KeyedList<WorkControlDataDesignerInfo> DataDesigners { get { return _dataDesigners; } }
		public List<WorkControlGroup> WorkControlGroups { get { return _workControlGroups; } }

		public static StorageInfo LoadFrom(Stream stream)
		{
			return XmlStorer<StorageInfo>.TryLoadFrom(stream);
		}

		public void SaveTo(Stream stream)
		{
			XmlStorer<StorageInfo>.SaveTo(this, stream);
		}

		private readonly KeyedList<ReportProjectInfo> _reportProjects = new KeyedList<ReportProjectInfo>();
		private readonly KeyedList<WorkControlInfo> _workControls = new KeyedList<WorkControlInfo>();
		private readonly KeyedList<WorkControlDataDesignerInfo> _dataDesigners = new KeyedList<WorkControlDataDesignerInfo>();
		private readonly List<WorkControlGroup> _workControlGroups = new List<WorkControlGroup>();
	}
}
