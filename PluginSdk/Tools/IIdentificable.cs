namespace PluginSdk.Tools
{
    /// <summary>
    /// Объект, имеющий идентификатор
    /// </summary>
    public interface IIdentificable
    {
        /// <summary>
        /// The identifier is used as the key by keyed lists.
        /// </summary>
        string Id { get; }
    }
}
