using System;
using System.Drawing;
using PluginSdk.Tools;
using ReportPluginInstall.BuildInfo;

namespace ReportsDesign.Storage.ReportProject
{
    /// <summary>
    /// Объект информации о проекте отчета ReportProjectInfo, который мы читаем и записываем предоставляет публичный интерфейс для доступа к 
    /// загмразднным свойствам объекта и указанным событиям.
    /// </summary>
    public interface IReportProjectInfo
    {
        /// <summary>
        /// Событие возчникает при изменении ЛЮБОГО свойства объекта.
        /// </summary>
        event ReportProjectInfoChangedDelegate ReportProjectInfoChanged;
        /// <summary>
        /// Событие возникает при изменении иконки плагина.
        /// </summary>
        event ReportProjectInfoChangedDelegate IconChanged;
        /// <summary>
        /// Событие возникает при изменении короткого описания плагина.
        /// </summary>
        event ReportProjectInfoChangedDelegate ShortDescriptionChanged;
        /// <summary>
        /// Событие возникает при изменении длинного описания плагина.
        /// </summary>
        event ReportProjectInfoChangedDelegate FullDescriptionChanged;
        /// <summary>
        /// Событие возникает при регистрации новой сборки.
        /// </summary>
        event ReportProjectInfoChangedDelegate BuildRegistered;
        /// <summary>
        /// Событие возникает при изменении флага NeedRebuild (требуется обновление компиляции).
        /// </summary>
        event ReportProjectInfoChangedDelegate NeedBuildChanged;
        /// <summary>
        /// Событие возникает при смене уровня публикации плагина.
        /// </summary>
        event ReportProjectInfoChangedDelegate PublicationLevelChanged;
        /// <summary>
        /// Событие возникает при смене версии серверной части плагина.
        /// </summary>
        event ReportProjectInfoChangedDelegate RequiredHostVersionChanged;

        /// <summary>
        /// Уникальный идентификатор отчета.
        /// </summary>
        string PluginId { get; }
        /// <summary>
        /// Короткое описания плагина.
        /// </summary>
        string ShortDescription { get; set; }
        /// <summary>
        /// Длинное описание плагина.
        /// </summary>
        string FullDescription { get; set; }
        /// <summary>
        /// Флаг, устанавливающий, могут ли при сборке документа использоваться компилированные ссылки с флагом Embdedded = false.
        /// </summary>
        bool AcceptEmbeddedOnly { get; set; }
        /// <summary>
        /// No event is declared for this flag, unlike most other settable properties.
        /// </summary>
        bool IncludeForTest { get; set; }
        /// <summary>
        /// Требуемая версия серверной части плагина.
        /// </summary>
        Version RequiredHostVersion { get; set; }
        /// <summary>
        /// Требуемая версия серверной части плагина
        /// </summary>
        string RequiredHostVersionStr { get; set; }
        /// <summary>
        /// Минимальная версия сервера, поддерживаемая плагином.
        /// </summary>
        Version MinSupportedVersion { get; set; }
        /// <summary>
        /// Минимальная версия сревера, поддерживаемая плагином.
        /// </summary>
        string MinSupportedVersionStr { get; set; }
        /// <summary>
        /// иконка плагина.
        /// </summary>
        Image Icon { get; set; }
        /// <summary>
        /// Уровень публикации плагина.
        /// </summary>
        PublicationLevel PublicationLevel { get; set; }
        /// <summary>
        /// Флаг, укзывающий, что хоть что-то изменилось в проекте и требуется запустить компилятор.
        /// </summary>
        bool NeedRebuild { get; }

        /// <summary>
        /// Устанавливает флаг, указывающий на необходимость запуска сборки нового проекта.
        /// </summary>
        void SetNeedRebuild();

        /// <summary>
        /// Все сборки плагина.
        /// </summary>
        IReadonlyReportBuildInfo[] ProjectBuildsReadonly { get;}
        /// <summary>
        /// Данные о последней сборке плагина.
        /// </summary>
        IReadonlyReportBuildInfo LastBuildInfo { get; }
        /// <summary>
        /// Метод, возвращающий данные о последней сборке плагина для указанного уровня публикации.
        /// </summary>
        /// <param name="pubLevel">Уровень публикации</param>
        /// <returns>Данные о последней сборке плагина</returns>
        IReadonlyReportBuildInfo GetLastBuildInfo(PublicationLevel pubLevel);

        /// <summary>
        /// Описатели элементов из дерева плагина. Элементы создаются при создании первого или открытии сохраненного сборщика.
        /// Структура повторяет структуру дерева реализаций всех элементов плагина. Дополнительно по ходу запуска сборщика 
        /// заполняется информация об ошибках при сборке и типах элементов реализации.
        /// </summary>
        KeyedList<ReportItemExtendedInfo> ExtendedItems { get; }
    }

    /// <summary>
    /// Raised by an item for any change to its type, error flag, recompilation flag, parent or
    /// report.
    /// </summary>
    public delegate void ReportItemExtendedInfoChangedDelegate(ReportItemExtendedInfo sender, EventArgs e);

    public delegate void ReportProjectInfoChangedDelegate(ReportProjectInfo sender, EventArgs e);

}
