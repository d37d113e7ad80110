/*
 * Handler signature taking a NodeTreeViewControl sender and NodeSelectedEventArgs.
 */
using PluginSdk.Tools;

namespace ReportContentManaging.Report.ItemsTree
{
	public delegate void NodeSelectedDelegate(NodeTreeViewControl sender, NodeSelectedEventArgs e);
}
