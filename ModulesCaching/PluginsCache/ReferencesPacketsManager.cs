/*
 * Keeps one unpacked compiled reference package cached in a subfolder of a base directory, with an
 * XML descriptor file recording which subfolder is active. The constructor reads the descriptor
 * and opens the package it names. InstallReferences unpacks a new packet into a fresh folder named
 * from the current date, makes it active, saves the descriptor, deletes the old folder and then
 * raises ReferencesInstalled. If any step inside the install fails, the new folder is removed and
 * the previous package and descriptor are restored in memory.
 */
using System;
using System.Diagnostics;
using System.IO;
using ModulesCaching.Exceptions;
using PluginSdk.Persistance;
using PluginSdk.Tools;
using ProjectFramework.References;
using ReportContentManaging.Tools;

namespace ModulesCaching.PluginsCache
{
    public class ReferencesPacketsManager
    {
        /// <summary>
        /// Raised only by a successful InstallReferences, after the descriptor is saved; loading in
        /// the constructor does not raise it.
        /// </summary>
        public event EventHandler ReferencesInstalled;

        private const string DescriptorFileName = "Descriptor.xml";

        private readonly string _baseDirectory;
        /// <summary>
        /// An empty DirectoryName, which is the field's default, means no package is cached.
        /// </summary>
        private CachedReferencesDescriptor _descriptor;
        /// <summary>
        /// Stays null when nothing is cached or the package failed to load, and ReferencesIsActual
        /// then returns false.
        /// </summary>
        private CompiledReference _references;
        
        public CompiledReference References
        {
            get { return _references; }
        }

        private string BaseDirectory
        {
            // Every read creates the base directory if it is missing, so the descriptor file and
            // package folders always have a parent.
            get
            {
                FileSystemTools.CreateDirectoryIfNotExist(_baseDirectory);
                return _baseDirectory;
            }
        }

        private string DescriptorFile
        {
            get { return Path.Combine(BaseDirectory, DescriptorFileName); }
        }

        private string GetCachedReferencesDirectory(string dirName)
        {
            // A missing name gives null rather than the base directory itself, so the base is
            // never treated as a package folder.
            if (String.IsNullOrEmpty(dirName))
                return null;
            else
                return Path.Combine(BaseDirectory, dirName);
        }

        public ReferencesPacketsManager(string baseDirectory)
        {
            _baseDirectory = baseDirectory;
            LoadAll();
        }

        private void LoadAll()
        {
            XmlFileStorer.LoadFromXmlFileOrCreateNew(DescriptorFile, out _descriptor);

            if (String.IsNullOrEmpty(_descriptor.DirectoryName))
            {
                _references = null;
            }
            else
            {
                // A load failure is only traced and leaves _references null, so construction does
                // not throw; a later install still deletes the folder named in the descriptor.
                try
                {
                    _references = new CompiledReference(GetCachedReferencesDirectory(_descriptor.DirectoryName));
                }
                catch (Exception e)
                {
                    Trace.WriteLine("Не удалось загрузить информацию о справочников: " + e);
                }
            }
        }

        public bool ReferencesIsActual(Version lastVersion)
        {
            // The check fails when nothing is loaded. For example, a cached version of 2.1 is
            // actual against 2.0 but not against 2.2.
            return _references != null && _references.Info.Version >= lastVersion;
        }

        private void FireReferencesInstalled()
        {
            if (ReferencesInstalled != null)
                ReferencesInstalled(this, EventArgs.Empty);
        }

        public void InstallReferences(string compiledReferencesPacket)
        {
            // Fails with StorageReadonlyException before any folder is created, so unwritable
            // storage leaves nothing behind.
            checkDescriptorFileWriteable();

            CachedReferencesDescriptor tempDescriptor = new CachedReferencesDescriptor();
            tempDescriptor.DirectoryName = FileSystemTools.GetFreeDirectoryName(BaseDirectory,
                                                                                CommonTools.GetDateVersionPrefix(
                                                                                    DateTime.Now));
            string directoryToCache = GetCachedReferencesDirectory(tempDescriptor.DirectoryName);
            Directory.CreateDirectory(directoryToCache);
            // The catch block restores these two values.
            CompiledReference previousReferences = _references;
            CachedReferencesDescriptor previousDescriptor = _descriptor;
            
            try
            {
                PacketManager.ExtractPacketToFolder(compiledReferencesPacket, directoryToCache);
                // The package is opened before the descriptor switches, so a packet that fails to
                // load is never the one saved.
                _references = new CompiledReference(directoryToCache);
                
                _descriptor = tempDescriptor;
                save();

                // The old folder is deleted only after the save succeeds. The name comparison
                // stops the new folder from being deleted if the same name came back.
                if (!String.IsNullOrEmpty(previousDescriptor.DirectoryName) &&
                    previousDescriptor.DirectoryName != tempDescriptor.DirectoryName)
                {
                    FileSystemTools.SafelyRemoveDirectory(GetCachedReferencesDirectory(previousDescriptor.DirectoryName));
                }


            }
            catch
            {
                // Any failure deletes the partly written new folder and rethrows; the package and
                // descriptor in memory go back to the previous ones, whose folder is still there.
                _references = previousReferences;
                _descriptor = previousDescriptor;
                FileSystemTools.SafelyRemoveDirectory(directoryToCache);
                throw;
            }

            // This call sits outside the try block, so an exception from a handler does not roll
            // back the completed install.
            FireReferencesInstalled();
        }

        /// <exception cref="StorageReadonlyException"/>
        private void checkDescriptorFileWriteable()
        {
            try
            {
                // Opening for write and closing at once tests writability. File.OpenWrite also
                // creates the file if it is absent.
                File.OpenWrite(DescriptorFile).Dispose();
            }
            catch (Exception e)
            {
                throw new StorageReadonlyException(e);
            }
        }

        /// <exception cref="StorageReadonlyException"/>
        private void save()
        {
            save(false);
        }

        /// <exception cref="StorageReadonlyException"/>
        private void save(bool ignoreErrors)
        {
            try
            {
                XmlFileStorer.SaveToXmlFile(DescriptorFile, _descriptor);
            }
            catch (Exception e)
            { 
                // When ignoreErrors is set, the failure is only traced and execution goes on.
                if (!ignoreErrors)
                    throw new StorageReadonlyException(e);
                Trace.WriteLine("Не удалось сохранить файл: " + e);
            }
        }
    }
}
