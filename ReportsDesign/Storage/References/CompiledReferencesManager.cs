/*
 * Keeps the compiled reference packets of one project in a directory, together with an XML index
 * of them stored in the same directory. The constructor creates the directory and loads the index,
 * or starts an empty one. CompileProject takes the next version from the newest index entry, picks
 * an unused .zip name, builds the packet and then registers it. RegisterBuild inserts each new
 * entry at position 0, so entry 0 is always the latest build, and the getters rely on that order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using PluginSdk.Persistance;
using PluginSdk.Tools;
using ProjectFramework.References;

namespace ReportsDesign.Storage.References
{
    /// <summary>
    /// Управляет коллекцией компилированных справочников проекта, описанного <see cref="ReferenceProject"/>,
    /// который нужно передать в конструктор.
    /// </summary>
    public class CompiledReferencesManager
    {
        #region Name Constants

        /// <summary>Файл, содержащий коллекцию компилированных справочников.</summary>
        private const string CompiledReferencesInfoFileName = "CompiledReferences.xml";

        #endregion

        #region Properties
        private readonly string _baseDirectory;
        /// <summary>Директория, содержащая компилированные справочники</summary>
        public string BaseDirectory
        {
            // The directory given to the constructor, used without changes for the index file and
            // all packet files.
            get { return _baseDirectory; }
        }

        /// <summary>Файл, содержащий информацию о компилированных справочниках.</summary>
        private string CompiledReferencesInfoFile
        {
            get
            {
                return Path.Combine(_baseDirectory, CompiledReferencesInfoFileName);
            }
        }

        private string GetCompiledReferenceFile(string fileName)
        {
            return Path.Combine(_baseDirectory, fileName);
        }

        private readonly ReferenceProject _handlingProject;
        #endregion

        #region Initialisation
        /// <summary>Основной конструктор, управляющий коллекцией компилируемых справочников.</summary>
        public CompiledReferencesManager(string baseDirectory, ReferenceProject handlingProject)
        {
            // Debug.Assert is active only in debug builds, so a null project passes here in
            // release builds.
            Debug.Assert(handlingProject != null);
            _baseDirectory = baseDirectory;
            // The directory must exist before LoadInfo reads the index and before later builds
            // write packets into it.
            FileSystemTools.CreateDirectoryIfNotExist(_baseDirectory);
            _handlingProject = handlingProject;
            // The index is in memory from construction onward, and the other methods assume the
            // list is not null.
            LoadInfo();
        }

        /// <summary>Метод загрузки информации об скомпилированных справочниках</summary>
        private void LoadInfo()
        {
            XmlFileStorer.LoadFromXmlFileOrCreateNew(CompiledReferencesInfoFile, out _compiledReferencesInfo);
        }

        /// <summary>Метод сохранения информации об скомпилированных справочниках</summary>
        private void SaveInfo()
        {
            XmlFileStorer.SaveToXmlFile(CompiledReferencesInfoFile, _compiledReferencesInfo);
        }

        #endregion

        #region Information getting

        private List<CompiledReferenceFileInfo> _compiledReferencesInfo;

        public ICompiledReferenceInfo GetLastCompiledReferenceInfo()
        {
            if (_compiledReferencesInfo.Count == 0)
                return null;
            // Index 0 holds the newest build because RegisterBuild always inserts at the front.
            return _compiledReferencesInfo[0].ReferenceInfo;
        }

        public Stream GetLastCompiledReferencePacket()
        {
            if (_compiledReferencesInfo.Count == 0)
                return null;
            // The caller receives an open stream and is responsible for disposing it.
            return FileSystemTools.OpenFileReadonly(
                GetCompiledReferenceFile(_compiledReferencesInfo[0].FileName));
        }

        private Version GetNextReferenceVersion()
        {
            ICompiledReferenceInfo lastRef = GetLastCompiledReferenceInfo();
            if (lastRef == null)
            {
                // The first build of a project gets version 1.0.0.0.
                return new Version(1, 0, 0, 0);
            }
            else
            {
                Version ver = lastRef.Version;
                return new Version(ver.Major, ver.Minor, ver.Build + 1, ver.Revision);
            }
        }
        #endregion

        #region Compilation

        /// <summary>
        /// The project is marked unmodified only after the index is saved, so a failed save leaves
        /// the project modified.
        /// </summary>
        private void RegisterBuild(CompiledReferenceFileInfo refFileInfo)
        {
            // The new entry is put at the front to keep the list in newest-first order.
            _compiledReferencesInfo.Insert(0, refFileInfo);
            SaveInfo();
            _handlingProject.FixateAsUnmodified();
        }


        public void CompileProject()
        {
            CompiledReferenceInfo refInfo = new CompiledReferenceInfo();
            // The compilation time is local time, and it feeds both the stored info and the file
            // name prefix.
            refInfo.CompilationDate = DateTime.Now;
            refInfo.Version = GetNextReferenceVersion();
            CompiledReferenceFileInfo fileInfo = new CompiledReferenceFileInfo();
            fileInfo.ReferenceInfo = refInfo;
            // The name is built from the date and version prefix with a .zip extension;
            // GetFreeFileName is given the base directory so the name can avoid files already
            // there.
            fileInfo.FileName = FileSystemTools.GetFreeFileName(BaseDirectory, CommonTools.GetDateVersionPrefix(refInfo.CompilationDate, refInfo.Version), ".zip");

            //Компилируем проект и записываем в пакет
            CompiledReference.MakeFromProject(_handlingProject, refInfo, GetCompiledReferenceFile(fileInfo.FileName));
            // The entry is registered only after MakeFromProject returns, so a build that throws
            // is never added to the index.
            RegisterBuild(fileInfo);
        }

        #endregion
    }
}
