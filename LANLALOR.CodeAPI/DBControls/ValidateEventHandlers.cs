namespace LANLALOR.CodeAPI.DBControls
{
    /// <summary>
    /// Обработчик события после проверки значения контрола
    /// </summary>
    public delegate void AfterValidateEventHandler(object sender, AfterValidateEventArgs e);

    /// <summary>
    /// Обработчик события проверки значения контрола с возможностью обработки
    /// </summary>
    public delegate void HandledValidatingEventHandler(object sender, HandledValidatingEventArgs e);
}
