/*
 * Holds the names and values of global variables the plugins share: the root-report flag with its
 * yes/no values, the prefixes for child-listing variables, and the names of the plugin description
 * variables.
 */
namespace PluginSdk.Common
{
    public class GlobalDataNames
    {
        public const string IsRootReportGlobalVarName = "IsRootReport";
        public const string IsRootReportGlobalVarTrueValue = "yes";
        public const string IsRootReportGlobalVarFalseValue = "no";
        public const string AllChildsGlobalVarPrefix = "AllChilds:";
        public const string TopChildsGlobalVarPrefix = "TopChilds:";
        public const string PluginShortDescritptionVarName = "PluginShortDescritption";
        public const string PluginFullDescritptionVarName = "PluginFullDescritption";
    }
}
