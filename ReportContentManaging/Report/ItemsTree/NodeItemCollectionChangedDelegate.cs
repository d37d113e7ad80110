/*
 * Handler signature for NodeItemCollection changes, with details in the event args.
 */
namespace ReportContentManaging.Report.ItemsTree
{
	public delegate void NodeItemCollectionChangedDelegate(NodeItemCollection sender, NodeItemCollectionChangedEventArgs e);
}
