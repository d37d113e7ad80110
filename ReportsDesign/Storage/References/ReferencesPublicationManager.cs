using System;
using System.Collections.Generic;
using System.IO;
using PluginSdk.Persistance;
using PluginSdk.Tools;
using ProjectFramework.References;
using ReportContentManaging.Tools;
using ReportsDesign.Storage.PublicationManagers;

namespace ReportsDesign.Storage.References
{
    /// <summary>Менеджер, управляющий опубликованными компилируемыми справочниками.</summary>
    /// <remarks> Диспетчер публикаций работает с файловой системой (наиболее простой источник данных).
    /// 
    /// Дискретной область работы менеджера считается совокупность компилированных справочников. 
    /// Вместе с ними публикуется метаинформация - ее предварительное чтение обеспечит возможность
    /// быстрого определения новизны каждого справочника вместе с информацией для выбора пользователем. 
    /// </remarks>
    public class ReferencesPublicationManager : IReferencesPublicationManager
    {
        #region NameConstants

        /// <summary>Имя файла справочников</summary>
        private const string ReferencesPublicationsInfoFileName = "ReferencesPublicationsInfo.xml";
        /// <summary>Имя директориии справочников</summary>
        private const string ReferencesPublicationsDirectoryName = "ReferencesPublications";
        /// <summary>Имя файла компилированного справочника</summary>
        private const string PublicatedCompiledReferencesFileName = "References.zip";
        #endregion

        #region Properties
        /// <summary>
        /// Publications live under this directory: an index file plus one subfolder per published
        /// version, each holding the same packet file name.
        /// </summary>
        private readonly string _baseDirectory;
        /// <summary>Файл с информацией об опубликованных справочниках в базовой директории</summary>
        private string ReferencesPublicationInfoFile
        {
            get
            {
                return Path.Combine(_baseDirectory, ReferencesPublicationsInfoFileName);
            }
        }

        /// <summary>Поддиректория хранения файлов опубликованных справочников</summary>
        private string ReferencesPublicationsDirectory
        {
            // The getter creates the subdirectory on every access, so callers never need to check
            // that it exists.
            get
            {
                string res = Path.Combine(_baseDirectory, ReferencesPublicationsDirectoryName);
                FileSystemTools.CreateDirectoryIfNotExist(res);
                return res;
            }
        }

        private string GetReferencesPublicationDirectory(string dirName)
        {
            return Path.Combine(ReferencesPublicationsDirectory, dirName);            
        }

        private string GetReferencesPublicatedCompiledFile(string dirName)
        {
            return Path.Combine(GetReferencesPublicationDirectory(dirName), PublicatedCompiledReferencesFileName);
        }

        #endregion

        #region Constructors and initialization
        /// <summary>Конструктор, инициализирующий PublicationManager, нуждающийся для своей работы 
        /// в базовой директории, в которой публикуются файлы и метаинформация по ним.</summary>
        /// <param name="baseDirectory">Директория, в которую помещаются опубликованные справочники</param>
        public ReferencesPublicationManager(string baseDirectory)
        {
            _baseDirectory = baseDirectory;
            FileSystemTools.CreateDirectoryIfNotExist(_baseDirectory);
            // Loads the index once; afterwards the in-memory list is the source of truth and is
            // written back after each publication.
            LoadInfo();
        }

        /// <summary>Метод загрузки информации об опубликованных справочниках</summary>
        private void LoadInfo()
        {
            XmlFileStorer.LoadFromXmlFileOrCreateNew(ReferencesPublicationInfoFile, out _publicationsInfo);
        }

        /// <summary>Метод сохранения информации об опубликованных справочниках</summary>
        private void SaveInfo()
        {
            XmlFileStorer.SaveToXmlFile(ReferencesPublicationInfoFile, _publicationsInfo);
        }
        #endregion

        #region Information getting
        private List<ReferencesPublicationLocationInfo> _publicationsInfo;

        /// <summary>
        /// Index 0 is the newest publication because new entries are always inserted at the front.
        /// Returns null when nothing has been published yet.
        /// </summary>
        public ICompiledReferenceInfo GetCurrentReferenceInfo()
        {
            if (_publicationsInfo.Count == 0)
                return null;
            return _publicationsInfo[0].ReferencesInfo;
        }
        #endregion
        
        #region Public method and it's help ones
        /// <summary> Метод публикации компилированных справочников из пакета. </summary>
        /// <param name="compiledReferencesPacketFile">Файл-пакет, в котором лежат компилированные справочники справочники</param>
        /// <remarks>Метод публикует указанные на вход файлы как 
        /// новый вариант в состав директории, в которой проживают все
        /// опубликованные справочники. </remarks>
        public void PublicateReference(string compiledReferencesPacketFile)
        {
            //Распаковываем пакет со скомпилированными справочниками
            using (TempDirectoryHolder tmpDir = new TempDirectoryHolder())
            {
                // The packet is unpacked only to read its embedded reference info; the unpacked
                // files are discarded with the temp directory.
                PacketManager.ExtractPacketToFolder(compiledReferencesPacketFile, tmpDir.DirectoryPath);
                CompiledReference reference = new CompiledReference(tmpDir.DirectoryPath);

                //Формируем информацию для кэширования в описателе
                ReferencesPublicationLocationInfo pointInfo = new ReferencesPublicationLocationInfo();                

                pointInfo.ReferencesInfo = new CompiledReferenceInfo(reference.Info);
                ICompiledReferenceInfo refInfo = reference.Info;
                // The folder name is built from compilation date and version, and
                // GetFreeDirectoryName keeps it unique if that name is already taken.
                pointInfo.DirectoryName =
                    FileSystemTools.GetFreeDirectoryName(ReferencesPublicationsDirectory,
                                                         CommonTools.GetDateVersionPrefix(refInfo.CompilationDate, refInfo.Version));

                Directory.CreateDirectory(GetReferencesPublicationDirectory(pointInfo.DirectoryName));

                // The original packet file is copied unchanged, not the extracted content.
                File.Copy(compiledReferencesPacketFile, GetReferencesPublicatedCompiledFile(pointInfo.DirectoryName));

                // Registered last, so a failure while copying leaves the index pointing at the
                // previous publication.
                RegisterPublicationInfo(pointInfo);
            }
        }

        /// <summary>
        /// Returns null when nothing is published; the caller owns the returned stream.
        /// </summary>
        public Stream GetCurrentCompiledReferencesPacket()
        {
            if (_publicationsInfo.Count == 0)
                return null;
            return FileSystemTools.OpenFileReadonly(
                GetReferencesPublicatedCompiledFile(_publicationsInfo[0].DirectoryName));
        }

        /// <summary>
        /// Wraps GetCurrentReferenceInfo, which returns null when nothing is published.
        /// </summary>
        public CompiledReferenceInfo GetCurrentReferencesInfo()
        {
            return new CompiledReferenceInfo(GetCurrentReferenceInfo());
        }

        /// <summary>Метод записи в поток пакета последней опубликованной версии компилированных справочников</summary>
        /// <param name="writeableStream">Открытый для записи поток</param>
        public void GetCurrentCompiledReferencesPacket(Stream writeableStream)
        {
            // Disposes the file stream after copying. With no publication outStr is null, so
            // copying depends on CopyStream's handling of a null source.
            using (Stream outStr = GetCurrentCompiledReferencesPacket())
            {
                FileSystemTools.CopyStream(outStr, writeableStream);
            }
        }

        private void RegisterPublicationInfo(ReferencesPublicationLocationInfo info)
        {
            _publicationsInfo.Insert(0, info);
            SaveInfo();
        }
        #endregion
    }
}
