/*
 * Adapter that shows a report project in a property grid, grouped into numbered categories for
 * system info, appearance and builds. Settable properties write straight through to the wrapped
 * project, so grid edits change it at once. The three build properties wrap the last build
 * overall, the last Public build and the last Internal build, and return null when the project has
 * no such build. Instances come only from GetWrapper, since the constructor is private.
 */
using System.ComponentModel;
using System.Drawing;
using ReportPluginInstall.BuildInfo;
using ReportsDesign.Storage.ReportProject;

namespace ReportsDesign.UserControls
{
	public class ReportProjectInfoUiWrapper
	{
		private readonly IReportProjectInfo _project;

		private ReportProjectInfoUiWrapper(IReportProjectInfo project)
		{
			_project = project;
		}

		/// <summary>
		/// Category names start with a digit, so the grid's alphabetical sort of categories shows
		/// them in this numbered order.
		/// </summary>
		[Category("1. Системная информация")]
		[Description("Присвоенный при создании проекта идентификатор")]
		public string PluginId { get { return _project.PluginId; } }

		[Category("1. Системная информация")]
		[Description("Указывает, что проект был изменен с момента последней компиляции, либо ни разу не был откомпилирован")]
		public bool NeedRebuild { get { return _project.NeedRebuild; } }

		[Description("Может ли отчет быть принят самостоятельно, либо только как вложенный")]
		[Category("1. Системная информация")]
		public bool AcceptEmbeddedOnly
		{
			get { return _project.AcceptEmbeddedOnly; }
			set { _project.AcceptEmbeddedOnly = value; }
		}

		[Description("Уровень публикации проекта")]
		[Category("1. Системная информация")]
		public PublicationLevel PublicationLevel
		{
			get { return _project.PublicationLevel; }
			set { _project.PublicationLevel = value; }
		}

		[Category("1. Системная информация")]
		[Description("Требуемая версия ЕССО")]
		public string RequiredHostVersion
		{
			// The version is edited as text, through the project's string form of it.
			get { return _project.RequiredHostVersionStr; }
			set { _project.RequiredHostVersionStr = value; }
		}

		[Description("Включить в тестовую публикацию")]
		[Category("1. Системная информация")]
		public bool IncludeForTest
		{
			get { return _project.IncludeForTest; }
			set { _project.IncludeForTest = value; }
		}

		[Category("1. Системная информация")]
		[Description("Минимальная поддерживаемая версия шаблона")]
		public string MinSupportedVersion
		{
			get { return _project.MinSupportedVersionStr; }
			set { _project.MinSupportedVersionStr = value; }
		}

		[Category("2. Оформление")]
		[Description("Краткое описание (заголовок) проекта")]
		public string ShortDescription
		{
			get { return _project.ShortDescription; }
			set { _project.ShortDescription = value; }
		}

		[Description("Подробное описание проекта")]
		[Category("2. Оформление")]
		public string FullDescription
		{
			get { return _project.FullDescription; }
			set { _project.FullDescription = value; }
		}

		[Category("2. Оформление")]
		[Description("Значек в списке")]
		public Image Icon
		{
			get { return _project.Icon; }
			set { _project.Icon = value; }
		}

		[Category("3. Сборки")]
		[Description("Последняя сборка проекта")]
		public ReportBuildInfoWrapper BuildInfo
		{
			// Builds a new wrapper on every get; returns null when the project has no last build.
			get { return getBuildInfoWrapper(_project.LastBuildInfo); }
		}

		[Description("Опубликованная сборка проекта")]
		[Category("3. Сборки")]
		public ReportBuildInfoWrapper PublicBuildInfo
		{
			// Asks the project for its latest build at Public level only, whatever the project's
			// own PublicationLevel is.
			get { return getBuildInfoWrapper(_project.GetLastBuildInfo(PublicationLevel.Public)); }
		}

		[Description("Внутренняя сборка проекта")]
		[Category("3. Сборки")]
		public ReportBuildInfoWrapper InternalBuildInfo
		{
			get { return getBuildInfoWrapper(_project.GetLastBuildInfo(PublicationLevel.Internal)); }
		}

		private static ReportBuildInfoWrapper getBuildInfoWrapper(IReadonlyReportBuildInfo bi)
		{
			if (bi == null)
				return null;
			return new ReportBuildInfoWrapper(bi);
		}

		public static ReportProjectInfoUiWrapper GetWrapper(IReportProjectInfo project)
		{
			// A null project gives a null wrapper rather than an exception.
			if (project == null)
				return null;
			return new ReportProjectInfoUiWrapper(project);
		}
	}
}
