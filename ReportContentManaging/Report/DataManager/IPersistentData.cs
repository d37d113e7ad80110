/*
 * Contract for data bound to a DataManagerBase that can write itself back.
 */
namespace ReportContentManaging.Report.DataManager
{
	public interface IPersistentData
	{
		DataManagerBase DataManager { get; set; }

		void Save();
	}
}
