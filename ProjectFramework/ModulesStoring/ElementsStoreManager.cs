using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using ProjectFramework.Common;
using PluginSdk.Persistance;
using PluginSdk.Tools;

namespace ProjectFramework.ModulesStoring
{
    /// <summary>
    /// Базовый класс, реализующий функциональность по установке и деинсталляции рантайм-компонентов (например, источников данных).
    /// </summary>
    /// <typeparam name="I">Интерфейс для хранилища модулей типа Т (например, <see cref="PluginInterfaces.IModuleRuntimeStoreInfo"/>)</typeparam>
    /// <typeparam name="T">Тип, хранящий информацию о модуле (например, <see cref="PluginInterfaces.Database.DatabaseInfo"/>)</typeparam>
    /// <typeparam name="E">Класс элемента, соответствующего хранилищу формата Т.</typeparam>
    public abstract class ElementsStoreManager<T, I, E>
        where T : class, I, IIdentificable, IModuleStoreInfo
        where E : class
    {
        private const string DescriptorFileName = "Elements.xml";

        /// <summary>
        /// Loading the descriptor must come before the trash cleanup, because the cleanup
        /// keeps only folders listed in the loaded elements.
        /// </summary>
        public ElementsStoreManager(string rootDirectory)
        {
            _rootDirectory = rootDirectory;

            LoadElementsInfo();

            RunTrashClean();
        }

        /// <summary>
        /// Корневой каталог. Все файлы модулей хранятся в нём (подпапки) и также в ELements.xml. При инициализации 
        /// он проверяется. Даже если каталога не существовало - он создается.
        /// </summary>
        public string RootDirectory
        {
            // Every read recreates the root if it was deleted, so callers can combine paths
            // without checking existence.
            get
            {
                FileSystemTools.CreateDirectoryIfNotExist(_rootDirectory);
                return _rootDirectory;
            }
        }

        public event Common.ElementInstalledDelegate<I> ElementInstalled;
        public event Common.ElementUninstallingDelegate<I> ElementUninstalling;

        /// <summary>
        /// Установить тип элемента, на оснаве этой информации должен создаваться уникальный дескриптор элемента <see cref="T"/>.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        protected abstract T GetElementInfoFromType(Type element);

        #region Posting events
        private void FireElementInstalled(I element, I replacedElement)
        {
            if (ElementInstalled != null)
                ElementInstalled(this, new ElementInstalledEventArgs<I>(element, replacedElement));
        }

        private void FireElementUninstalling(I element)
        {
            if (ElementUninstalling != null)
                ElementUninstalling(this, new ElementUninstallingEventArgs<I>(element));
        }
        #endregion
        #region Cleaning trash

        private void RunTrashClean()
        {
            // Runs before the constructor returns: on a pool thread it could take the folder of an
            // install that is not yet in the list for trash.
            CollectTrashFunction(null);
        }

        /// <summary>
        /// Any failure is only traced so a locked or vanished folder never fails the
        /// constructor.
        /// </summary>
        private void CollectTrashFunction(object obj)
        {
            try
            {
                ClearElementsModulesTrash();
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception when collect trash: " + exc);
            }
        }

        /// <summary>
        /// Coveneince function that simplifies reading elements files path
        /// </summary>
        /// <param name="dirName"></param>
        /// <returns></returns>
        private string GetElementDirectoryFullPath(string dirName)
        {
            return Path.Combine(RootDirectory, dirName);
        }

        /// <summary>
        /// Any subfolder of the root whose name is not a ModulesDirectory of a known element is
        /// deleted; the root must hold nothing else but module folders.
        /// </summary>
        private void ClearElementsModulesTrash()
        {
            List<string> existingElementsNames = new List<string>();
            foreach (T elementInfo in _elements)
            {
                existingElementsNames.Add(elementInfo.ModulesDirectory);
            }
            string[] subDirectories = Directory.GetDirectories(RootDirectory);
            foreach (string subDirectory in subDirectories)
            {
                if (!existingElementsNames.Contains(Path.GetFileName(subDirectory)))
                {
                    FileSystemTools.SafelyRemoveDirectory(subDirectory);
                }
            }
        }
        #endregion

        #region Managing modules
        /// <summary>
        /// Удалить предыдущую версию модуля, если такая была, установить новую

        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public I InstallElement(Type element)
        {
            bool _;
            return InstallElement(element, out _);
        }

        /// <summary>
        /// Удалить предыдущую версию модуля, если такая была, установить новую
        /// </summary>
        /// <param name="element"></param>
        /// <param name="oldInUse">Если true, то модули предыдущей версии заняты и были переименованы, но не удалены</param>
        /// <returns></returns>
        public I InstallElement(Type element, out bool oldInUse)
        {
            T elementInfo = GetElementInfoFromType(element);
            T oldVersionInfo = null;
            if (_elements.ContainsId(elementInfo.Id))
            {
                oldVersionInfo = _elements[elementInfo.Id];
            }
            ModulesInstaller.InstallModules(element, RootDirectory, FileSystemTools.GetCleanFileSystemEntryName(elementInfo.Id), elementInfo);
            // The version check runs after the files are copied; if it throws, the new folder is
            // left behind and only removed by a later trash cleanup.
            if (oldVersionInfo != null)
            {
                if (elementInfo.ClassName == oldVersionInfo.ClassName)
                    ModulesInstaller.CheckVersionIsNotOlder(elementInfo, oldVersionInfo);
            }

            if (oldVersionInfo != null)
            {
                _elements.Remove(oldVersionInfo);
                // SafelyRemoveDirectory returning false is taken to mean the old files are locked
                // by a running process.
                oldInUse = !FileSystemTools.SafelyRemoveDirectory(GetElementDirectoryFullPath(oldVersionInfo.ModulesDirectory));
            }
            else 
            {
                oldInUse = false; 
            }
            // The list is changed in memory only; nothing here calls Save, so the install is lost
            // unless the caller saves.
            _elements.Add(elementInfo);

            FireElementInstalled( elementInfo, oldVersionInfo );

            return elementInfo;
        }

        /// <summary>
        /// Удаляет модули, файлы элемента с указанным идентификатором.
        /// </summary>
        /// <param name="typeIdentifier">Тип модуля, например, "MS Access:Open Connective".</param>
        public void UninstallElement(string typeIdentifier)
        {
            if (!_elements.ContainsId(typeIdentifier))
            {
                throw new Exception("Элемент с типом '" + typeIdentifier + " не установлен");
            }

            T elementInfo = _elements[typeIdentifier];
            // Subscribers are notified while the element is still in the list and its files still
            // exist.
            FireElementUninstalling(elementInfo);

            _elements.RemoveById(typeIdentifier);
            // The descriptor is saved before the folder is deleted, so a failed deletion leaves
            // only an orphan folder that trash cleanup later removes.
            Save();

            FileSystemTools.SafelyRemoveDirectory(GetElementDirectoryFullPath(elementInfo.ModulesDirectory));
        }

        /// <summary>
        /// Получить типы всех установленных модулей. 
        /// </summary>
        /// <returns></returns>
        public List<I> GetInstalledElements()
        {
            return Common.Tools.ElementsToList<T, I>(_elements);
        }
        /// <summary>
        /// Создает объект, директория которого равна типу элемента: например, Representations/OpenChart.
        /// </summary>
        /// <param name="typeIdentifier">Тип элемента, например, "Стандартная диаграмма:Открытая диаграмма"</param>
        /// <returns></returns>
        public E GetElement(string typeIdentifier)
        {
            // An unknown identifier yields null rather than an exception.
            if (!_elements.ContainsId(typeIdentifier))
            {
                return default(E);
            }
            T descriptor = _elements[typeIdentifier];
            // LoadFrom loads the copy inside the element's own folder so its dependencies resolve
            // from the same folder.
            System.Reflection.Assembly sourceAssembly = System.Reflection.Assembly.LoadFrom(Path.Combine(GetElementDirectoryFullPath(descriptor.ModulesDirectory), descriptor.AssemblyFileName));
            // The cast throws if the created class is not E; CreateInstance returns null if the
            // class name is not found.
            return (E)sourceAssembly.CreateInstance(descriptor.ClassName);
        }

        public I GetElementInfo(string typeIdentifier)
        {
            return Common.Tools.GetElementInfo<T, I>(typeIdentifier, _elements);
        } 
	
        #endregion
                
        #region Manage elements list
        private KeyedList<T> _elements;

        /// <summary>
        /// Файл, в котором хранится информация о структуре физических типов и их представлениях
        /// </summary>
        private string _descriptorFile
        {
            get { return Path.Combine(RootDirectory, DescriptorFileName); }
        }

        /// <summary>
        /// Загружает информацию из файла с описанием элементов. Если последнего не существует -- создает его
        /// </summary>
        private void LoadElementsInfo()
        {
            // A missing descriptor file produces a new empty list instead of an error.
            XmlFileStorer.LoadFromXmlFileOrCreateNew(_descriptorFile, out _elements);
        }
        public void Save()
        {
            XmlFileStorer.SaveToXmlFile(_descriptorFile, _elements);
        }
        #endregion

        /// <summary>
        /// Корневой каталог. Все файлы модулей хранятся в нём (подпапки) и также в ELements.xml. При инициализации 
        /// он проверяется. Даже если каталога не существовало - он создается.
        /// </summary>
        private readonly string _rootDirectory;
    }
}
