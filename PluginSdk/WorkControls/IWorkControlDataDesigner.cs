/*
 * Runs a node-data designer; an out flag reports whether compiling is allowed.
 */
using PluginInterfaces.Common;

namespace PluginSdk.WorkControls
{
    public interface IWorkControlDataDesigner
    {
        void RunDesigner(INodeDataManager nodeDataManager, out bool allowToCompileNode);
    }
}
