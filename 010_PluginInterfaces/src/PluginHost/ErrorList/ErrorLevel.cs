namespace PluginInterfaces.PluginHost.ErrorList
{
	/// <summary>
	/// Ordered by severity; None is the default value of the enum.
	/// </summary>
	public enum ErrorLevel
	{
		None,
		Warning,
		Error
	}
}
