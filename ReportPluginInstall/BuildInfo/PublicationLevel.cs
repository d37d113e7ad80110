namespace ReportPluginInstall.BuildInfo
{
    /// <summary>
    /// Уровень публичности плагина
    /// </summary>
    public enum PublicationLevel : int
    {
        /// <summary>
        /// Неизвестно
        /// </summary>
        None = 0,

        /// <summary>
        /// Локальный релиз
        /// </summary>
        Local,

        /// <summary>
        /// Внутренний релиз
        /// </summary>
        Internal,

        // Публикация по умолчанию (Release) берет проекты уровня не ниже своего, поэтому новый проект (Normal) в нее попадает
        Release,
        Normal,

        /// <summary>
        /// Публичный релиз
        /// </summary>
        Public
    }
}
