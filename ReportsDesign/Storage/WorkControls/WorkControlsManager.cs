/*
 * Keeps a registry of installed work controls in WorkControls.xml inside one storage folder. Each
 * control has its own subfolder for its modules and another for its initial data streams, and all
 * controls share an Icons subfolder. The constructor loads the list and then deletes every
 * subfolder the list does not name. InstallWorkControl reads the type's WorkControlAttribute,
 * copies modules and stream files, replaces an older entry with the same type identifier, saves
 * the list and raises WorkControlInstalled. UninstallWorkControl removes the entry, saves, then
 * deletes its modules folder, while the list's add and remove hooks attach or detach the shared
 * image manager on each entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Threading;
using System.Diagnostics;
using System.Drawing;
using System.Security;
using System.Reflection;
using System.Windows.Forms;
using ReportPluginInstall;
using PluginInterfaces.Common;
using PluginSdk.WorkControls;
using PluginSdk.Persistance;
using PluginSdk.Tools;
using ProjectFramework.References;
using ProjectFramework.LinkedFiles;
using ProjectFramework.ModulesStoring;
using ProjectFramework.Common;



namespace ReportsDesign.Storage.WorkControls
{
    public class WorkControlsManager
    {
        /// <summary>
        /// Name of the shared icon subfolder; the trash clean always keeps it.
        /// </summary>
        private const string ImagesDirName              = "Icons";
        private const string DescriptorFileName         = "WorkControls.xml";

        // данный менеджер отвечает за историю установки настроечных контролов
        // в файле сохраняется информация об установленных wc, 
        // под каждый wc в каталоге создается каталог под его модули

        private readonly LinkedImagesManager                _linkedImages;
        private readonly string                             _workControlsDirectory;
        /// <summary>
        /// Filled from the descriptor file and looked up by type identifier through ContainsId and
        /// the indexer.
        /// </summary>
        private KeyedList<WorkControlInfo>                  _workControls;


        private string _imagesDir
        {
            get { return Path.Combine(_workControlsDirectory, ImagesDirName); }
        }


        /// <summary>
        /// Loading runs before the trash clean, because the cleaner decides which folders
        /// to keep from the loaded list.
        /// </summary>
        public WorkControlsManager(string workControlsDirectory)
        {
            _workControlsDirectory = workControlsDirectory;

            // Built before loading so that LoadWorkControlsInfo can hand this one image manager to
            // every loaded entry.
            _linkedImages = new FolderLinkedImagesManager(_imagesDir);
            
            LoadWorkControlsInfo();
            RunTrashClean();
        }
        

        public string WorkControlsDirectory
        {
            get
            {
                // Each read creates the folder if it is missing, so the descriptor path, the trash
                // clean and every subfolder path built from this property can rely on the folder
                // being there.
                FileSystemTools.CreateDirectoryIfNotExist(_workControlsDirectory);
                return _workControlsDirectory;
            }
        }


        #region Events
        public event ElementInstalledDelegate<IWorkControlInfo> WorkControlInstalled;
        public event ElementUninstallingDelegate<IWorkControlInfo> WorkControlUninstalling;
        public event ElementUninstallingDelegate<IWorkControlInfo> WorkControlUninstalled;

        private void FireWorkControlInstalled(IWorkControlInfo element, IWorkControlInfo replacedElement)
        {
            if (WorkControlInstalled != null)
                WorkControlInstalled(this, new ElementInstalledEventArgs<IWorkControlInfo>(element, replacedElement));
        }

        private void FireWorkControlUninstalling(IWorkControlInfo element)
        {
            if (WorkControlUninstalling != null)
                WorkControlUninstalling(this, new ElementUninstallingEventArgs<IWorkControlInfo>(element));
        }

        private void FireWorkControlUninstalled(IWorkControlInfo element)
        {
            if (WorkControlUninstalled != null)
                WorkControlUninstalled(this, new ElementUninstallingEventArgs<IWorkControlInfo>(element));
        }
        #endregion


        #region TrashClean
        private void RunTrashClean()
        {
            // Runs before the constructor returns: on a pool thread it could take the folder of an
            // install that is not yet in the list for trash.
            this.CollectTrashFunction(null);
        }

        /// <summary>
        /// Any exception from the clean is only traced, so a folder that cannot be listed or
        /// removed never stops the manager from being built.
        /// </summary>
        private void CollectTrashFunction(object obj)
        {
            try
            {
                ClearWorkControlsModulesTrash();
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Exception when collect trash: " + e);
            }
        }

        private void ClearWorkControlsModulesTrash()
        {
            // Entries store folder names relative to the storage folder, so this set holds bare
            // names that are matched against Path.GetFileName of each subfolder.
            List<string> usefulDir = new List<string>();
            foreach (WorkControlInfo wcInfo in _workControls)
            {
                usefulDir.Add(wcInfo.ModulesDirectory);
                if (!String.IsNullOrEmpty(wcInfo.InitialStreamsDirectory))
                    usefulDir.Add(wcInfo.InitialStreamsDirectory);
            }
            usefulDir.Add(ImagesDirName);

            // Only subfolders are checked, so files in the storage root such as the descriptor are
            // left alone. Example: with entries naming 'A' and 'B', the subfolders 'A', 'Icons'
            // and 'Old' lead to only 'Old' being removed. The match is an exact, case-sensitive
            // string comparison.
            foreach (string dir in Directory.GetDirectories(this.WorkControlsDirectory))
            {
                if (!usefulDir.Contains(Path.GetFileName(dir)))
                    FileSystemTools.SafelyRemoveDirectory(dir);
            }
 
        }
        #endregion


        #region Private
        private string _descriptorFile
        {
            get { return Path.Combine(this.WorkControlsDirectory, DescriptorFileName); }
        }


        private void LoadWorkControlsInfo()
        {
            // Fills _workControls through the out parameter. The hooks are attached only
            // afterwards, so loaded entries raise no ItemAdded and get the image manager from the
            // loop below instead.
            XmlFileStorer.LoadFromXmlFileOrCreateNew(_descriptorFile, out _workControls);
            _workControls.ItemAdded += new KeyedListChangedDelegate<WorkControlInfo>(WorkControlAdded);
            _workControls.ItemRemoving += new KeyedListChangedDelegate<WorkControlInfo>(WorkControlRemoving);
            foreach (WorkControlInfo wcInfo in _workControls)
            {
                wcInfo.ImagesManager = _linkedImages;
            }
        }


        private static void WorkControlRemoving(KeyedList<WorkControlInfo> sender, KeyedListChangedEventArgs<WorkControlInfo> e)
        {
            // Detaches the shared image manager from an entry that is leaving the list;
            // InstallWorkControl relies on this when it removes the entry being replaced.
            e.Item.ImagesManager = null;
        }


        private void WorkControlAdded(KeyedList<WorkControlInfo> sender, KeyedListChangedEventArgs<WorkControlInfo> e)
        {
            e.Item.ImagesManager = _linkedImages;
        }
                

        private string GetWorkControlDirectory(string dirName)
        {
            // Turns a stored folder name into a full path under the storage folder, creating the
            // storage folder if needed.
            return Path.Combine(this.WorkControlsDirectory, dirName);
        }
        #endregion



        #region IWCStore Members

        public IWorkControlInfo InstallWorkControl(Type workControl)
        {
            bool oldInUse;
            // Runs the same install and discards whether the old modules folder could not be
            // deleted.
            return InstallWorkControl(workControl, out oldInUse);
        }


        private static string GetFileNameWithoutExtension(string fileName)
        {
            // Example: 'data.bin' becomes 'data.' here and 'data' once the trailing dot is cut
            // below.
            string fileNameWithoutExt = Path.ChangeExtension(fileName, "");
            // метод ChangeExtension с пустым расширением оставляет точку в конце имени
            if (fileNameWithoutExt.Length > 0 && fileNameWithoutExt[fileNameWithoutExt.Length - 1] == '.')
                fileNameWithoutExt = fileNameWithoutExt.Remove(fileNameWithoutExt.Length - 1);
            return fileNameWithoutExt;
        }


        private void InstallInitialStreams(WorkControlInfo wci, string asmDir, string[] files)
        {
            Debug.Assert(files != null);

            // The stream folder is named from the modules folder name plus '-InitialStreams',
            // through GetFreeDirectoryName on the storage folder. It is created even when the file
            // list is empty, so every install through this path sets InitialStreamsDirectory.
            wci.InitialStreamsDirectory = FileSystemTools.GetFreeDirectoryName(this.WorkControlsDirectory, 
                wci.ModulesDirectory + "-InitialStreams");

            Directory.CreateDirectory(GetWorkControlDirectory(wci.InitialStreamsDirectory));

            foreach (string fileName in files)
            {
                if (String.IsNullOrEmpty(fileName))
                    throw new ArgumentException("File Name in InitialStreamsFile is empty");

                // Relative names are resolved against the folder of the control's assembly; rooted
                // names are used as they are.
                string fullFileName = Path.IsPathRooted(fileName) ? fileName : Path.Combine(asmDir, fileName);
                if (!File.Exists(fullFileName))
                    throw new Exception("Файл с потоком начальных данных не найден : " + fullFileName);

                // Files are stored without their extension, under the names that
                // GetInitialStreamsNames lists and GetInitialStream opens. Example: 'init.xml' and
                // 'init.bin' both map to 'init', so the second one throws below. A throw here
                // leaves the stream folder unlisted, for the trash clean to remove.
                string destFileName = Path.Combine(GetWorkControlDirectory(wci.InitialStreamsDirectory), GetFileNameWithoutExtension(Path.GetFileName(fullFileName)));
                if (File.Exists(destFileName))
                    throw new Exception("В InitialStreams имена файлов должны быть разные");

                File.Copy(fullFileName, destFileName);
            }
        }


        public IWorkControlInfo InstallWorkControl(Type workControl, out bool oldInUse)
        {
            // The attribute supplies the type identifier, the stream files, the header text, the
            // icon path and the flags that are copied onto the new entry.
            WorkControlAttribute wcAttrib = Tools.GetAttribute<WorkControlAttribute>(workControl);
            // GetInterface looks the interface up by its full name, and the result must be this
            // exact IWorkControl type. Otherwise the install stops before anything is copied.
            if (workControl.GetInterface(typeof(IWorkControl).ToString()) != typeof(IWorkControl))
                throw new Exception("Интерфейс IWorkControl не реализован");

            Assembly asm = workControl.Assembly;
            string asmDir = Path.GetDirectoryName(asm.Location);

            WorkControlInfo wcInfo = new WorkControlInfo();
            // The modules are copied before the version check, so a rejected older version can
            // leave a new folder, which the trash clean removes on a later start.
            ModulesInstaller.InstallModules(workControl, this.WorkControlsDirectory, wcAttrib.TypeIdentifier, wcInfo);

            // если есть такой же, старый wc, то проверим версию
            WorkControlInfo oldElem = null;
            // An entry with the same type identifier is the one being replaced by this install.
            if (_workControls.ContainsId(wcAttrib.TypeIdentifier))
                oldElem = _workControls[wcAttrib.TypeIdentifier];

            // если старый wc имеет верию выше или равную - сработает исключение
            if (oldElem != null)
                ModulesInstaller.CheckVersionIsNotOlder(wcInfo, oldElem);

            // подготавливаем начальные потоки
            InstallInitialStreams(wcInfo, asmDir, wcAttrib.InitialStreamsFiles);

            // формируем HeaderText
            wcInfo.HeaderText = wcAttrib.HeaderText;
            // формируем Icon
            Image wcImage = Properties.Resources.WorkControlDefaultIcon;
            if (!string.IsNullOrEmpty(wcAttrib.ImageEmbeddedResourcePath))
            {
                // Manifest resource names are prefixed with the assembly's simple name. For
                // assembly 'Foo' and path 'Images.wc.png', the name is 'Foo.Images.wc.png'.
                string resName = asm.GetName().Name + "." + wcAttrib.ImageEmbeddedResourcePath;
                try
                {
                    // Any exception from a missing resource or an unreadable image lands in the
                    // catch, which keeps the default icon and only traces the resource name.
                    wcImage = Image.FromStream(asm.GetManifestResourceStream(resName));
                }
                catch
                {
                    Trace.WriteLine("Не удалось загрузить иконку из ресурсов сборки (" + resName + ")");
                }
            }
            wcInfo.Icon = wcImage;

            wcInfo.MustBeDesigned       = wcAttrib.MustBeDesigned;
            wcInfo.PutModulesToPacket   = wcAttrib.PutModulesToPacket;
            wcInfo.TypeIdentifier       = wcAttrib.TypeIdentifier;
            wcInfo.DesignerType          = wcAttrib.DesignerType;
            wcInfo.CompositionProviderType = wcAttrib.CompositionProviderType;
            
            // если старый wc существует - удаляем его
            if (oldElem != null)
            {
                // Removing fires ItemRemoving, which detaches the image manager from the old
                // entry.
                _workControls.Remove(oldElem);

                // If the new install reports the same modules folder as the old entry, deleting
                // the old folder would take the new modules with it, so nothing is deleted in that
                // case.
                if (String.Compare(wcInfo.ModulesDirectory, oldElem.ModulesDirectory, 
                    StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    oldInUse = false;
                    Debug.Assert(false, "Куда-то подевался каталог старого WorkControl'a...");
                }
                else
                {
                    // oldInUse becomes true when the old modules folder could not be removed. That
                    // folder is no longer listed, so a later trash clean tries again.
                    oldInUse = !FileSystemTools.SafelyRemoveDirectory(GetWorkControlDirectory(oldElem.ModulesDirectory));

                    // The old stream folder is removed only if the old entry names one and it
                    // differs from the folder just created.
                    if (String.IsNullOrEmpty(oldElem.InitialStreamsDirectory)== false
                        && String.Compare(wcInfo.InitialStreamsDirectory, oldElem.InitialStreamsDirectory, StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        FileSystemTools.SafelyRemoveDirectory(GetWorkControlDirectory(oldElem.InitialStreamsDirectory));
                    }
                }
            }
            else
                oldInUse = false;

            // Adding fires ItemAdded, which attaches the shared image manager to the new entry.
            _workControls.Add(wcInfo);

            // The list is saved before the event is raised; the event carries the replaced entry,
            // or null for a first install.
            Save();

            FireWorkControlInstalled(wcInfo, oldElem);

            return wcInfo;
        }



        /// <summary>
        /// Returns the entry for the identifier or throws when none is installed, so the public
        /// methods below use it as a guard.
        /// </summary>
        private WorkControlInfo CheckWorkControlInstalled(string typeIdentifier)
        {
            if (!_workControls.ContainsId(typeIdentifier))
                throw new Exception("WorkControl с типом '" + typeIdentifier + ". не установлен");
            return _workControls[typeIdentifier];
        }


        public void UninstallWorkControl(string typeIdentifier)
        {
            CheckWorkControlInstalled(typeIdentifier);
            
            WorkControlInfo wcInfo = _workControls[typeIdentifier];

            // Raised while the entry is still in the list.
            FireWorkControlUninstalling(wcInfo);

            // The entry is removed and the list saved before the folder is deleted. If the
            // deletion fails, the folder is unlisted and the trash clean removes it on a later
            // start.
            _workControls.RemoveById(typeIdentifier);
            // Only the modules folder is removed here; an initial-streams folder is left for the
            // trash clean on a later start.
            Save();

            // удаляем файлы модулей
            FileSystemTools.SafelyRemoveDirectory(GetWorkControlDirectory(wcInfo.ModulesDirectory));

            FireWorkControlUninstalled(wcInfo);

        }




        /// <summary>
        /// Returns the entries typed as IWorkControlInfo, built by Tools.ElementsToList from the
        /// list.
        /// </summary>
        public List<IWorkControlInfo> GetInstalledWorkControls()
        {
            return Tools.ElementsToList<WorkControlInfo, IWorkControlInfo>(_workControls);
        }



        public IWorkControlInfo GetWorkControlInfo(string typeIdentifier)
        {
            return Tools.GetElementInfo<WorkControlInfo, IWorkControlInfo>(typeIdentifier, _workControls);
        }


        /// <summary>
        /// Gives an empty array when the entry has no stream folder or the folder is missing. The
        /// names are the extensionless file names written by InstallInitialStreams.
        /// </summary>
        public string[] GetInitialStreamsNames(string typeIdentifier)
        {
            CheckWorkControlInstalled(typeIdentifier);
            WorkControlInfo wcInfo = _workControls[typeIdentifier];

            List<string> names = new List<string>();

            if (String.IsNullOrEmpty(wcInfo.InitialStreamsDirectory) == false 
                && Directory.Exists(GetWorkControlDirectory(wcInfo.InitialStreamsDirectory)))
            {
                foreach (string fileName in Directory.GetFiles(GetWorkControlDirectory(wcInfo.InitialStreamsDirectory)))
                    names.Add(Path.GetFileName(fileName));
            }
            return names.ToArray();
        }



        /// <summary>
        /// streamName is expected to be one of the names from GetInitialStreamsNames; it is joined
        /// to the stream folder path and opened read-only through FileSystemTools.
        /// </summary>
        public Stream GetInitialStream(string typeIdentifier, string streamName)
        {
            WorkControlInfo wcInfo = CheckWorkControlInstalled(typeIdentifier);
            if (String.IsNullOrEmpty(wcInfo.InitialStreamsDirectory))
                throw new Exception("WorkControl не содержит начальных потоков : " + typeIdentifier);

            string filePath = Path.Combine(GetWorkControlDirectory(wcInfo.InitialStreamsDirectory), streamName);
            if (!File.Exists(filePath))
                throw new Exception("Поток с данным именем не найден: " + streamName);

            return FileSystemTools.OpenFileReadonly(filePath);
        }


        public void CopyWorkControlModulesToDirectory(string typeIdentifier, 
            string directory, bool ignoreErrors)
        {
            CheckWorkControlInstalled(typeIdentifier);
            WorkControlInfo wcInfo = _workControls[typeIdentifier];

            string moduleDir = GetWorkControlDirectory(wcInfo.ModulesDirectory);

            // A listed entry without its folder means the storage is damaged, so this throws
            // instead of silently copying nothing.
            if (!Directory.Exists(moduleDir))
                throw new Exception("Хранилище повреждено. Отсутствует каталог WorkControl'a :" + wcInfo.ModulesDirectory);

            // Only top-level files are copied; subfolders of the modules folder are not.
            foreach (string file in Directory.GetFiles(moduleDir))
            {
                string destFilename = Path.Combine(directory, Path.GetFileName(file));

                // A file already in the target is compared with the stored one unless ignoreErrors
                // is set. An equal file is skipped and a different one throws; with ignoreErrors
                // the file already there is kept as it is. Files copied before a throw stay in the
                // target folder.
                if (!File.Exists(destFilename))
                {
                    Debug.WriteLine("Copy new file " + file + " of " + typeIdentifier);
                    File.Copy(file, destFilename);
                }
                else if (!ignoreErrors)
                {
                    Debug.WriteLine("Check existing file " + file + " of " + typeIdentifier);
                    if(!Tools.FilesEqual(file, destFilename))
                        throw new Exception("Имеющийся файл конфликтует с добавляемым. Тип элемента : " + typeIdentifier + ". Имя файла: " + Path.GetFileName (file));
                }
            }    
        }

        #endregion


        public void Save()
        {
            // Writes the whole list to the descriptor file in the storage folder, which is created
            // first if it is missing.
            XmlFileStorer.SaveToXmlFile(_descriptorFile, _workControls);
        }

    }
}
