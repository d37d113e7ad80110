/*
 * Adapter that shows a report section in a property grid; id, text, description and icon forward
 * to the section directly. IncludeToPublication is not a field of the section. It is kept as the
 * XML of a SectionExtendedInfo in the section's Tag string and is parsed again on every get.
 */
using System.ComponentModel;
using System.Drawing;
using PluginSdk.Persistance;
using ReportsDesign.Storage.Sections;
using ProjectFramework.Sections;

namespace ReportsDesign.UserControls
{
	public class SectionInfoUiWrapper
	{
		private readonly IReportSectionInfo _section;

		private SectionInfoUiWrapper(IReportSectionInfo section)
		{
			_section = section;
		}

		[Category("1. Системные")]
		[Description("Присвоенный идентификатор")]
		public string Id { get { return _section.Id; } }

		[Description("Текст в списке разделов")]
		[Category("2. Оформление")]
		public string Text
		{
			get { return _section.Text; }
			set { _section.Text = value; }
		}

		[Category("2. Оформление")]
		[Description("Описание раздела")]
		public string Description
		{
			get { return _section.Description; }
			set { _section.Description = value; }
		}

		[Category("2. Оформление")]
		[Description("Картинка в списке разделов")]
		public Image Icon
		{
			get { return _section.Icon; }
			set { _section.Icon = value; }
		}

		[Description("Включить в публикацию")]
		[Category("3. Компиляция")]
		public bool IncludeToPublication
		{
			get
			{
				return XmlStorer<SectionExtendedInfo>.TryLoadFrom(_section.Tag).IncludeToPublication;
			}

			set
			{
				// Setting the flag serializes a new SectionExtendedInfo that holds only this flag
				// and replaces the whole Tag, so anything else stored in Tag is lost.
				string tag;
				XmlStorer<SectionExtendedInfo>.SaveTo(
					new SectionExtendedInfo
					{
						IncludeToPublication = value,
					}, out tag);

				_section.Tag = tag;
			}
		}

		public static SectionInfoUiWrapper GetWrapper(IReportSectionInfo section)
		{
			if (section == null)
				return null;
			return new SectionInfoUiWrapper(section);
		}
	}
}
