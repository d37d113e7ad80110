namespace PluginInterfaces.PluginHost.ErrorList
{
	/// <summary>
	/// Ordered by severity; None is the default value of the enum. Warning and Error are bit flags,
	/// combined in filters; All holds both, Unknow is no level a member may have.
	/// </summary>
	[System.Flags]
	public enum ErrorLevel
	{
		None,
		Warning,
		Error,
		All = Warning | Error,
		Unknow = 4
	}
}
