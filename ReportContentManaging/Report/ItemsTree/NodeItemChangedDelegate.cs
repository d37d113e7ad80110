/*
 * Handler signature that receives the changed NodeItem and plain EventArgs.
 */
using System;

namespace ReportContentManaging.Report.ItemsTree
{
	public delegate void NodeItemChangedDelegate(NodeItem sender, EventArgs e);
}
