namespace PluginSdk.ErrorList
{
    /// <param name="sender">Ошибка или пункт, УСТАНОВИВШИЙ Failed = значение</param>
    public delegate void FailedChangedDelegate(ErrorListMemberBase sender);
}
