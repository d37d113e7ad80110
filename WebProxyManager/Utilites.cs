/*
 * Keeps one serialized list string in a custom configuration section and also declares small
 * contracts for connection testing and cancellation. Reading and writing both call
 * CreateSectionIfNeed first, so the section lookup and cast that follow find a section. Writing
 * then saves the whole configuration.
 */
namespace WebProxyManager
{
	using System.Collections.Generic;
	using System.Configuration;
	using System.Diagnostics;

	using Control = System.Windows.Forms.Control;

	// this interface must be share between gui and system.web assemblies

	/// <summary>
	/// the interface for processing connection settings creation, test and cancelation
	/// </summary>
	public interface IConnectionTestable
	{
		void TestConnection();
	}

	public static class SettingsHelper
	{
		public const string Suffix = "f93e7984-8109-49c7-a01f-16fb6eb43cbd";
	}

	public interface ICancelState
	{
		bool CancelPending { get; }
	}

	public enum ConnectionTestResult
	{
		CanceledByUser,
		Success
	}

	public class WebUploadsSection : ConfigurationSection
	{
		[ConfigurationProperty("SerializedList", DefaultValue = "")]
		public string SerializedList
		{
			get { return (string)this["SerializedList"]; }
			set { this["SerializedList"] = value; }
		}
	}

	public class WebUploadsSaver
	{
		/// <summary>
		/// The name ends with the same text as SettingsHelper.Suffix but is written out in full, so
		/// changing Suffix does not change it.
		/// </summary>
		public const string WebUploadsSectionName = "WebUploadsf93e7984-8109-49c7-a01f-16fb6eb43cbd";

		public static string GetSerializedList()
		{
			var config = WebProxyManager.GetConfiguration();
			WebUploadsSaver.CreateSectionIfNeed(config, WebUploadsSaver.WebUploadsSectionName);

			var section = (WebUploadsSection)config.Sections[WebUploadsSaver.WebUploadsSectionName];

			// A missing or null value is returned as an empty string.
			return string.IsNullOrEmpty(section.SerializedList) ? "" : section.SerializedList;
		}

		public static void SetSerializedList(string serializedList)
		{
			var config = WebProxyManager.GetConfiguration();
			WebUploadsSaver.CreateSectionIfNeed(config, WebUploadsSaver.WebUploadsSectionName);

			Debug.Assert(config.Sections[WebUploadsSaver.WebUploadsSectionName] != null);
			var section = (WebUploadsSection)config.Sections[WebUploadsSaver.WebUploadsSectionName];
			section.SerializedList = serializedList;

			// Full mode writes all section properties, not only those changed.
			config.Save(ConfigurationSaveMode.Full);
		}

		public static void CreateSectionIfNeed(Configuration config, string sectionName)
		{
			try
			{
				// If the lookup throws, the catch replaces the section with a new empty one, and
				// its stored list is lost.
				if (config.Sections[sectionName] == null)
					config.Sections.Add(sectionName, new WebUploadsSection());
			}
			catch
			{
				// Remove unknown section
				config.Sections.Remove(sectionName);

				config.Sections.Add(sectionName, new WebUploadsSection());
			}
		}
	}
}
