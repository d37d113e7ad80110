/*
 * Keeps the list of report sections in ReportSections.xml under a base folder, with section icons
 * in an Icons subfolder handled by a FolderLinkedImagesManager. After loading, handlers on the
 * list's add and remove events give each new section the shared images manager, take it from each
 * removed one, and raise this manager's created and removing events. CreateSection and
 * RemoveSection check the id, change the list and save the file at once.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using ProjectFramework.Common;
using ProjectFramework.LinkedFiles;
using PluginSdk.Tools;
using PluginSdk.Persistance;

namespace ProjectFramework.Sections
{
    public class ReportSectionsManager 
    {
        private const string ImagesDirName = "Icons";
        private const string DescriptorFileName = "ReportSections.xml";

        private readonly LinkedImagesManager _linkedImages;
        /// <summary>
        /// The path is computed from the base directory on each use.
        /// </summary>
        private string _imagesDir { get { return Path.Combine(_baseDirectory, ImagesDirName); } }

        private KeyedList<ReportSectionInfo> _reportSections;
        private readonly string _baseDirectory;

        public ReportSectionsManager(string baseDirectory)
        {
            _baseDirectory = baseDirectory;
            // The images manager is created before loading, because loading hands it to every
            // loaded section; its constructor also creates the Icons folder.
            _linkedImages = new FolderLinkedImagesManager(_imagesDir);

            LoadReportSectionsInfo();
        }

        public string ReportSectionsDirectory
        {
            get 
            {
                // The base folder is created on every access, so the descriptor file can be
                // written even if the folder was removed.
                FileSystemTools.CreateDirectoryIfNotExist(_baseDirectory);
                return _baseDirectory;                
            }
        }

        /// <summary>
        /// Создание раздела
        /// </summary>
        public event Common.ElementInstalledDelegate<IReportSectionInfo> ReportSectionCreated;

        /// <summary>
        /// Удаление раздела
        /// </summary>
        public event Common.ElementUninstallingDelegate<IReportSectionInfo> ReportSectionRemoving;
        private void FireReportSectionCreated(IReportSectionInfo element)
        {
            if (ReportSectionCreated != null)
                ReportSectionCreated(this, new ElementInstalledEventArgs<IReportSectionInfo>(element, null) );
        }

        private void FireReportSectionRemoving(IReportSectionInfo element)
        {
            if (ReportSectionRemoving != null)
                ReportSectionRemoving(this, new ElementUninstallingEventArgs<IReportSectionInfo>(element));
        }

        /// <summary>
        /// Файл, в котором хранится информация о разделах
        /// </summary>
        private string _descriptorFile
        {
            get { return Path.Combine(ReportSectionsDirectory, DescriptorFileName); }
        }

        /// <summary>
        /// Загружает информацию из файла с описанием элементов. Если последнего не существует -- создает его
        /// </summary>
        private void LoadReportSectionsInfo()
        {
            XmlFileStorer.LoadFromXmlFileOrCreateNew(_descriptorFile, out _reportSections);
            // Handlers are attached after loading, so sections read from the file raise no created
            // events; the loop below gives them the images manager instead.
            _reportSections.ItemAdded += SectionAdded;
            _reportSections.ItemRemoving += SectionRemoving;
            foreach (ReportSectionInfo info in _reportSections)
            {
                info.ImagesManager = _linkedImages;		
            }
        }

        void SectionAdded(KeyedList<ReportSectionInfo> sender, KeyedListChangedEventArgs<ReportSectionInfo> e)
        {
            Debug.Assert(sender == _reportSections);
            e.Item.ImagesManager = _linkedImages;
            FireReportSectionCreated(e.Item);
        }

        void SectionRemoving(KeyedList<ReportSectionInfo> sender, KeyedListChangedEventArgs<ReportSectionInfo> e)
        {
            Debug.Assert(sender == _reportSections);
            // Clearing the manager leaves a removed section with no link to the shared icons
            // folder.
            e.Item.ImagesManager = null;
            FireReportSectionRemoving(e.Item);
        }

        /// <summary>
        /// Создает новый раздел с уникальным идентификатором.
        /// </summary>
        /// <returns></returns>
        public IReportSectionInfo CreateSection()
        {
            // The name is built from the "Secion" prefix and picked so that no current section has
            // it as its id.
            string id = PluginSdk.Tools.CommonTools.GetUniqueName("Secion", name => _reportSections.ContainsId(name));
            return CreateSection(id);
        }

        public IReportSectionInfo CreateSection(string id)
        {
            // A duplicate id is rejected before anything is added or saved.
            if (_reportSections.ContainsId(id))
                throw new Exception("Раздел с таким Id уже существует: " + id);

            ReportSectionInfo info = new ReportSectionInfo();
            info.Id = id;

            // Adding raises SectionAdded through the list, which sets the images manager and fires
            // ReportSectionCreated before the save below.
            _reportSections.Add(info);

            // The descriptor is saved right away, so the file matches the list after each create.
            Save();

            return info;
        }
        public void RemoveSection(string id)
        {
            if (!_reportSections.ContainsId(id))
                throw new Exception("Раздел с таким Id не существует: " + id);

            // Removal goes through the list, so SectionRemoving runs, clearing the section's
            // images manager and firing ReportSectionRemoving.
            _reportSections.RemoveById(id);
            Save();
        }
        public List<IReportSectionInfo> GetReportSections()
        {
            // Returns the sections as their public interface type, built from the internal keyed
            // list.
            return Common.Tools.ElementsToList<ReportSectionInfo,IReportSectionInfo>(_reportSections);
        }

        public IReportSectionInfo GetReportSection(string sectionId)
        {
            return Common.Tools.GetElementInfo<ReportSectionInfo, IReportSectionInfo>(sectionId, _reportSections);
        }

        public void Save()
        {
            XmlFileStorer.SaveToXmlFile(_descriptorFile, _reportSections);
        }
    }
}
