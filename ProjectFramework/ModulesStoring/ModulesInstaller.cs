using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using PluginSdk;
using PluginSdk.Exceptions;
using PluginSdk.Persistance;
using PluginSdk.Tools;

namespace ProjectFramework.ModulesStoring
{
    /// <summary>
    /// Класс, отвечающий за установку модулей
    /// </summary>
    public class ModulesInstaller
    {
        /// <summary>
        /// Returns every file in the folder of the given assembly except the assembly itself, not
        /// only assemblies it references, so any neighbouring file is treated as a dependency and
        /// gets copied.
        /// </summary>
        static List<string> GetReferencedModules(Assembly asm)
        {
            List<string> result = new List<string>();
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(asm.Location)))
                result.Add(file);
            // Removing the assembly's own path avoids copying it twice, since the caller appends
            // it after this list is built.
            result.Remove(asm.Location);
            return result;
        }

        /// <summary>
        /// Метод устанавливает модули. В ходе установки создается новый каталог внутри baseDirectory и в 
        /// него копируются файлы сборки elementType, сборок, на которые есть ссылки, и в случае RT-модулей - вспомогательные файлы.
        /// Использование : после установки модулей вызывать функцию ProjectLoader.LoadDefaultAssembly
        /// </summary>
        /// <param name="elementType">Тип элемента, который нужно установить</param>
        /// <param name="baseDirectory">Корневой каталог, в котором выполняется установка</param>
        /// <param name="idHint">Идентификационный префикс имени папок. Используется, например, <see cref="PluginIdentifier.Id"/></param>
        /// <param name="infoToFill">Дескриптор модуля, который заполняется данными, получаемые в ходе установки (например,
        /// он содержит директорию c модулем, которая также содержит идентификационный хэш)</param>
        public static void InstallModules(Type elementType, string baseDirectory, string idHint, IModuleStoreInfo infoToFill)
        {
            Assembly srcAssembly = elementType.Assembly;
            // The folder name is derived from the cleaned hint and made unique against existing
            // subfolders of baseDirectory, so a new install never overwrites the folder of a
            // version still in place.
            string uniqueDirName = CommonTools.GetUniqueName(
                FileSystemTools.GetCleanFileSystemEntryName(idHint),
                delegate(string name) { return Directory.Exists(Path.Combine(baseDirectory, name)); });
            string absoluteModulesDirectory = Path.Combine(baseDirectory, uniqueDirName);
            Directory.CreateDirectory(absoluteModulesDirectory);

            List<string> referencedAssemblies = GetReferencedModules(srcAssembly);
            // The source assembly is added last, so its file lands next to its dependencies in the
            // new folder.
            referencedAssemblies.Add(srcAssembly.Location);
            foreach (string fileToCopy in referencedAssemblies)
                File.Copy(fileToCopy, Path.Combine(absoluteModulesDirectory, Path.GetFileName(fileToCopy)));

            // Only the relative folder name is stored, so the descriptor stays valid if the root
            // directory moves.
            infoToFill.ModulesDirectory = uniqueDirName;
            infoToFill.AssemblyFileName = Path.GetFileName(srcAssembly.Location);
            infoToFill.ClassName = elementType.ToString();
            infoToFill.AssemblyName = srcAssembly.GetName().Name;
            infoToFill.AssemblyVersion = srcAssembly.GetName().Version;
        }

        /// <summary>
        /// Throws if class names differ; a lower version of the same assembly raises
        /// OldVersionInstallException, while an equal or higher version, or a different assembly
        /// name, passes.
        /// </summary>
        public static void CheckVersionIsNotOlder(IModuleStoreInfo installingDescriptor, IModuleStoreInfo currentDescriptor)
        {
            if (installingDescriptor.ClassName != currentDescriptor.ClassName)
                throw new Exception("Обновлять модели можно только в том случае, если полные имена классов элементов идентичны. Сначала удалите старый модуль, если это действительно обновление. Имя класса устанавливаемого элемента: " + installingDescriptor.ClassName + ", текущий класс : " + currentDescriptor.ClassName);

            if (installingDescriptor.AssemblyName == currentDescriptor.AssemblyName &&
                installingDescriptor.AssemblyVersion < currentDescriptor.AssemblyVersion)
                throw new OldVersionInstallException(currentDescriptor.AssemblyName, currentDescriptor.AssemblyVersion, installingDescriptor.AssemblyVersion);
        }
    }
    /// <summary>
    /// Исключение, которое бросается при попытке внести устаревший модуль
    /// </summary>
    [Serializable]
    public class OldVersionInstallException : Exception
    {
        private readonly string _assemblyName;
        private readonly Version _currentVersion;
        private readonly Version _installingVersion;

        /// <summary>
        /// Serialization constructor: the three fields are left null after deserialization, so
        /// Message and the properties return empty text or null.
        /// </summary>
        public OldVersionInstallException(System.Runtime.Serialization.SerializationInfo si,System.Runtime.Serialization.StreamingContext sc) : base(si, sc) { }

        public OldVersionInstallException(string assemblyName, Version currentVersion, Version installingVersion)
        {
            _assemblyName = assemblyName;
            _currentVersion = currentVersion;
            _installingVersion = installingVersion;
        }
        /// <summary>
        /// Message is overridden so the text is built from the stored names and versions rather
        /// than passed to the base constructor.
        /// </summary>
        public override string Message
        {
            get
            {
                return "Установлена более новая версия модуля '" + _assemblyName + "' : " +
                    _currentVersion + ". Устанавливаемая версия: " + _installingVersion;
            }
        }
        public string AssemblyName
        {
            get { return _assemblyName; }
        }
        public Version CurrentVersion
        {
            get { return _currentVersion; }
        }
        public Version InstallingVersion
        {
            get { return _installingVersion; }
        }
    }
}
