/*
 * Keeps the history of compiled plugin publications under a base directory. The history is a list
 * of PublicationContentInfo stored in PublicationsList.xml, and each publication's files live in
 * their own subdirectory of PublicationsContents. Building a publication takes the next version,
 * packs the full build from a temp folder into one zip, and copies each plugin's compiled file
 * beside it. It then inserts the record at index 0 and saves the list. Index 0 is therefore the
 * current publication, and every getter for the current description, content or plugin packet
 * reads that entry; the stream-copy methods wrap those getters and throw when they get null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using ReportContentManaging.Tools;
using PluginSdk.Persistance;
using ReportPluginInstall.BuildInfo;
using ReportsDesign.Storage.ReportProject;
using ReportsDesign.Storage.PublicationManagers;
using ProjectFramework.Sections;
using PluginSdk.Tools;
using System.Xml.Serialization;

namespace ReportsDesign.Storage.Publications
{
	public class PublicationsManager : IPluginsPublicationManager
	{
		private const string PublicationsListFileName = "PublicationsList.xml";
		private const string PublicationsContentsDirectoryName = "PublicationsContents";

		private readonly string _baseDirectory;
		/// <summary>
		/// Ordered newest first, so index 0 is the current publication. It is filled from the list
		/// file once in the constructor and written back whole by Save.
		/// </summary>
		private readonly List<PublicationContentInfo> _publishedInfos;

		public string BaseDirectory { get { return _baseDirectory; } }
		private string PublicationsListFile { get { return Path.Combine(_baseDirectory, PublicationsListFileName); } }
		private string PublicationsContentsDirectory
		{
			get
			{
				string publicationsContentsDir = Path.Combine(_baseDirectory, PublicationsContentsDirectoryName);
				// The folder is created on first access, so callers that probe or combine paths
				// under it need no existence check of their own.
				if (!Directory.Exists(publicationsContentsDir))
					Directory.CreateDirectory(publicationsContentsDir);
				return publicationsContentsDir;
			}
		}
		public PublicationsManager(string baseDirectory)
		{
			// Null and empty both raise ArgumentNullException, before any file is touched.
			if (String.IsNullOrEmpty(baseDirectory))
				throw new ArgumentNullException("baseDirectory");
			_baseDirectory = baseDirectory;

			XmlFileStorer.LoadFromXmlFileOrCreateNew<List<PublicationContentInfo>>(PublicationsListFile, out _publishedInfos);
		}

		private Version GetNextBuildVersion()
		{
			var currentDescription = GetCurrentPublicationDescription();
			if (currentDescription == null)
				return new Version(1, 0, 0, 0);
			var version = currentDescription.Version;
			return new Version(version.Major, version.Minor, version.Build, version.Revision + 1);
		}

		private string GetPublicationContentDirectoryPath(string dirName)
		{
			return Path.Combine(PublicationsContentsDirectory, dirName);
		}

		private string GetPublicationContentFilePath(string dirName, string fileName)
		{
			return Path.Combine(GetPublicationContentDirectoryPath(dirName), fileName);
		}

		/// <summary>
		/// Through the overloads below, this means no description, Release level and not test-only.
		/// </summary>
		public IPublicationDescription BuildCompiledPluginsPublication(ReportSectionsManager sections, ReportProjectsManager projects)
		{
			return BuildCompiledPluginsPublication(null, sections, projects);
		}

		private static string GetDirectoryHintNameFromDescription(PublicationDescription description)
		{
			Debug.Assert(description != null);
			return description.Date.ToString("yyyy-MM-dd") + " - v" + description.Version.ToString();
		}

		public IPublicationDescription BuildCompiledPluginsPublication(string buildDescription,
		                                                               ReportSectionsManager sections,
		                                                               ReportProjectsManager projects)
		{
			return BuildCompiledPluginsPublication(buildDescription, sections, projects, PublicationLevel.Release);
		}

		public IPublicationDescription BuildCompiledPluginsPublication(string buildDescription, 
																	   ReportSectionsManager sections, 
																	   ReportProjectsManager projects,
																	   PublicationLevel pubLevel)
		{
			return BuildCompiledPluginsPublication(buildDescription, sections, projects, pubLevel, false);
		}

		public IPublicationDescription BuildCompiledPluginsPublication(string buildDescription, 
																	   ReportSectionsManager sections, 
																	   ReportProjectsManager projects,
																	   PublicationLevel pubLevel, 
																	   bool forTestOnly)
		{
			var newPubDescr = new PublicationDescription();
			newPubDescr.Date = DateTime.Now;
			newPubDescr.Description = buildDescription;
			// Computed before the new record is inserted, so it is based on the publication that
			// is current right now.
			newPubDescr.Version = GetNextBuildVersion();
			var pubInfo = new PublicationContentInfo();
			pubInfo.PublicationDescription = newPubDescr;
			// The date-and-version hint goes to GetFreeDirectoryName. Its result, not the hint, is
			// what the record stores and what every later path uses.
			pubInfo.ContentDirectoryName = FileSystemTools.GetFreeDirectoryName(PublicationsContentsDirectory,
			                                                                    GetDirectoryHintNameFromDescription(
			                                                                    	newPubDescr));
			Directory.CreateDirectory(GetPublicationContentDirectoryPath(pubInfo.ContentDirectoryName));
			// The build goes into a temporary directory, which the using block disposes once its
			// contents are packed into the zip.
			using (var tempDirectory = new TempDirectoryHolder())
			{
				var publication = SinglePublication.BuildPublication(newPubDescr, sections, projects, tempDirectory.DirectoryPath,
				                                                     pubLevel, forTestOnly);
				PacketManager.MakePacketFromFolder(GetPublicationContentFilePath(pubInfo.ContentDirectoryName,
				                                                                 PublicationContentInfo.PublicationContentFileName),
				                                   tempDirectory.DirectoryPath);
				foreach (var publ in publication.GetPlugins())
				{
					var pluginInstallFile = new PluginInstallFileNameByPluginId();
					pluginInstallFile.PluginId = publ.Id;
					// Named from the plugin id plus .zip and resolved against the same content
					// directory that already holds PublicationContent.zip.
					pluginInstallFile.FileName = FileSystemTools.GetFreeFileName(
						GetPublicationContentDirectoryPath(pubInfo.ContentDirectoryName), publ.Id, ".zip");
					pubInfo.PluginsInstallFiles.Add(pluginInstallFile);
					// The install file is the projects manager's compiled file for this id at
					// pubLevel, copied to the file name just recorded.
					projects.CopyCompiledReportFileTo(GetPublicationContentFilePath(pubInfo.ContentDirectoryName,
					                                                                pluginInstallFile.FileName), publ.Id,
					                                  pubLevel);
				}
			}
			// Inserting at 0 makes this the current publication. A throw anywhere earlier skips
			// both this step and Save, so the list stays as it was even if the content directory
			// was already created.
			_publishedInfos.Insert(0, pubInfo);
			Save();
			return newPubDescr;
		}

		public List<IPublicationDescription> GetPublicationsDescriptions()
		{
			// Descriptions come out in list order, newest first; the capacity is preset to the
			// count.
			var list = new List<IPublicationDescription>(_publishedInfos.Count);
			foreach (var publicationInfo in _publishedInfos)
			{
				list.Add(publicationInfo.PublicationDescription);
			}
			return list;
		}

		public IPublicationDescription GetCurrentPublicationDescription()
		{
			if (_publishedInfos.Count == 0)
				return null;
			return _publishedInfos[0].PublicationDescription;
		}

		/// <summary>
		/// Получить полную выкладку плагинов в виде потока.
		/// </summary>
		/// <returns>Поток готового пакета - 
		/// можно загружать(с помощью <see cref="PacketManager"/>), 
		/// либо записывать на диск</returns>
		public Stream GetCurrentPublicationContent()
		{
			if (_publishedInfos.Count == 0)
				return null;

			var pubInfo = _publishedInfos[0];
			string pubFileName = GetPublicationContentFilePath(pubInfo.ContentDirectoryName, PublicationContentInfo.PublicationContentFileName);
			// The caller gets an open stream and must dispose it, as the two copy methods below
			// do.
			return FileSystemTools.OpenFileReadonly(pubFileName);
		}

		/// <summary>
		/// Получить плагин в виде потока.
		/// </summary>
		/// <returns>Поток готового пакета с плагином - 
		/// можно загружать(с помощью <see cref="PacketManager"/>),
		/// либо записывать на диск</returns>
		public Stream GetCurrentPublicationPluginInstallPacket(string pluginId)
		{
			if (_publishedInfos.Count == 0)
				return null;
			PublicationContentInfo pubInfo = _publishedInfos[0];
			// Also returns null when the current publication has no install file for this plugin
			// id; older publications are never searched.
			if (!pubInfo.PluginsInstallFiles.ContainsId(pluginId))
				return null;
			string pluginFileName = GetPublicationContentFilePath(pubInfo.ContentDirectoryName,
			                                                      pubInfo.PluginsInstallFiles[pluginId].FileName);
			return FileSystemTools.OpenFileReadonly(pluginFileName);
		}

		private void Save()
		{
			// Overwrites the list file with the whole in-memory list, so the file keeps the same
			// newest-first order as _publishedInfos.
			XmlFileStorer.SaveToXmlFile(PublicationsListFile, _publishedInfos);
		}

		/// <summary>
		/// Copies the current description; null when nothing has been published yet.
		/// </summary>
		public PublicationDescription GetPublicationDescription()
		{
			var current = GetCurrentPublicationDescription();
			return current == null ? null : new PublicationDescription(current);
		}

		/// <summary>
		/// Copies the current publication zip into the given stream and closes the file afterwards;
		/// throws when nothing has been published.
		/// </summary>
		public void GetPublicationContent(Stream outputStream)
		{
			using (var pubContent = GetCurrentPublicationContent())
			{
				// The null check happens inside the using block. Disposing a null resource is
				// allowed in C#, so only this exception surfaces.
				if (pubContent == null)
					throw new Exception("Информация о публикации отсутствует");
				FileSystemTools.CopyStream(pubContent, outputStream);
			}
		}

		public void GetPublicatedPluginInstallPacket(string pluginId, Stream outputStream)
		{
			using (var pluginInstall = GetCurrentPublicationPluginInstallPacket(pluginId))
			{
				// Throws both when nothing is published and when the current publication has no
				// entry for this plugin.
				if (pluginInstall == null)
					throw new Exception("Установочный пакет для указанного плагина отсутствует");
				FileSystemTools.CopyStream(pluginInstall, outputStream);
			}
		}
	}
}
