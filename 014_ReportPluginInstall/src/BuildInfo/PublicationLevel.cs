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

        /// <summary>
        /// Публичный релиз
        /// </summary>
        Public
    }
}
