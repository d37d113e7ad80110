/*
 * Immutable holder for a single type id string, set once at construction.
 */
namespace ReportsDesign.UserControls
{
	public class DragDataWorkControl
	{
		private readonly string _typeId;

		public DragDataWorkControl(string typeId)
		{
			_typeId = typeId;
		}

		public string TypeId
		{
			get { return _typeId; }
		}
	}
}
