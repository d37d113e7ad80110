/*
 * Severity of an information message, from Info through Error.
 */
namespace PluginSdk.Informations
{
    public enum InfoLevel
    {
        Info,
        Warning,
        Error
    }
}
