/*
 * Read-only view of a report build's info for a property grid. Each property forwards to the
 * wrapped build info and carries a Russian description. The attached converter derives from
 * ExpandableObjectConverter, so the grid shows the object as its ToString text and lets it expand
 * into these properties.
 */
using System;
using System.ComponentModel;
using ReportPluginInstall.BuildInfo;

namespace ReportsDesign.UserControls
{
	[TypeConverter(typeof(ReportBuildInfoWrapperTypeConverter))]
	public class ReportBuildInfoWrapper
	{
		private readonly IReadonlyReportBuildInfo _buildInfo;

		public ReportBuildInfoWrapper(IReadonlyReportBuildInfo buildInfo)
		{
			_buildInfo = buildInfo;
		}

		[Description("Дата и время сборки")]
		public DateTime BuildDate { get { return _buildInfo.BuildDate; } }

		[Description("Уровень публикации")]
		public PublicationLevel PublicationLevel { get { return _buildInfo.PublicationLevel; } }

		[Description("Комментарий к сборке")]
		public string BuildDescription { get { return _buildInfo.BuildDescription; } }

		[Description("Версия текущей сборки")]
		public Version BuildVersion { get { return _buildInfo.BuildVersion; } }

		[Description("Список совместимых версий")]
		public Version[] CompatibleVersions { get { return _buildInfo.CompatibleVersions; } }

		public override string ToString()
		{
			return BuildVersion + " - " + BuildDate.ToShortDateString();
		}
	}

	/// <summary>
	/// Shows a build as its ToString line in the grid, expandable to its properties.
	/// </summary>
	public class ReportBuildInfoWrapperTypeConverter : ExpandableObjectConverter
	{}
}
