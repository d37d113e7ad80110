using System;

namespace ReportPluginInstall.BuildInfo
{
    /// <summary>
    /// Интерфейс информации о версии плагина
    /// </summary>
    public interface IReadonlyReportBuildInfo
    {
        /// <summary>
        /// Версия плагина
        /// </summary>
        Version BuildVersion { get; }

        /// <summary>
        /// Публичность плагина
        /// </summary>
        PublicationLevel PublicationLevel { get; }

        /// <summary>
        /// Описание версии
        /// </summary>
        string BuildDescription { get; }

        /// <summary>
        /// Дата сборки версии
        /// </summary>
        DateTime BuildDate { get; }

        /// <summary>
        /// Совместимые версии платформы
        /// </summary>
		Version[] CompatibleVersions { get; }
    }
}
