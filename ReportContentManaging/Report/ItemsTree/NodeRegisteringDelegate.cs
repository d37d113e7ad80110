namespace ReportContentManaging.Report.ItemsTree 
{
	/// <summary>
	/// Делегат, используемый для контейнера всплывающей панели,
	/// отображающей список элементов отчета
	/// </summary>
	public delegate void NodeRegisteringDelegate(NodeTreeViewControl sender, NodeRegisteringEventArgs e);
}
