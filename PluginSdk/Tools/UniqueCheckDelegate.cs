/*
 * Takes a candidate name and returns a yes/no verdict about it.
 */
namespace PluginSdk.Tools
{
    public delegate bool UniqueCheckDelegate(string name);
}
