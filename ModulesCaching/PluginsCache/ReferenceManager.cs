using System.IO;
using LANLALOR.CodeAPI.References;
using PluginSdk.Persistance;

namespace ModulesCaching.PluginsCache
{
    /// <summary>
    /// Класс используется для установки справоничка
    /// </summary>
    public class ReferenceManager
    {
        /// <summary>
        /// Справочник
        /// </summary>
        public References References
        {
            get { return _references; }
        }

        private References _references = new References();

        /// <summary>
        /// Создание менеджера и загрузка справочника
        /// </summary>
        /// <param name="stream">Поток справочника</param>
        public ReferenceManager(Stream stream)
        {
            // Replaces the instance from the field initializer. The order matters: the loaded
            // object is marked as loaded before its conflicts are resolved.
            _references = XmlStorer<References>.TryLoadFrom(stream);
            _references.IsLoaded = true;
            _references.TryResolveConflicts();
        }
    }
}
