/*
 * Exception for a plugin that is already installed; it carries the existing InstalledPlugin, and a
 * null or empty message is replaced with a default text.
 */
using System;
using System.Runtime.Serialization;
using ModulesCaching.PluginsCache;

namespace ModulesCaching.Exceptions
{
    [Serializable]
    public class PluginAlreadyInstalledException : Exception
    {
        private readonly InstalledPlugin _existingPlugin;

        /// <summary>
        /// The plugin is not stored in serialization data, so ExistingPlugin is null after
        /// deserialization.
        /// </summary>
        public PluginAlreadyInstalledException(SerializationInfo si, StreamingContext sc)
            : base(si, sc)
        {
        }

        public PluginAlreadyInstalledException(InstalledPlugin existingPlugin)
            : this(null, existingPlugin)
        {
        }

        public PluginAlreadyInstalledException(string message, InstalledPlugin existingPlugin)
            : base(string.IsNullOrEmpty(message) ? "Плагин уже установлен" : message)
        {
            _existingPlugin = existingPlugin;
        }

        public InstalledPlugin ExistingPlugin
        {
            get { return _existingPlugin; }
        }
    }
}
