using System.Xml.Serialization;

namespace LANLALOR.CodeAPI.DBReferences
{
	/// <summary>
	/// Class provides referencing schema handle.
	/// </summary>
	//--> * FWIWS11-776 schema reference
	public class ReferenceSchema
	{
		#region private fields
		private ReferenceItemInfo		_referenceItemInfo	= null;

		//--> For internal searching up
		ReferenceSchema _parent	= null;
		//--> For internal searching down
		ReferenceSchema _child	= null;

		#endregion

		#region constructor
		/// <summary>
		/// Starts with an empty ReferenceItemInfo so the named constructor and Find can read it
		/// without a null check.
		/// </summary>
		public ReferenceSchema()
		{
			_referenceItemInfo = new ReferenceItemInfo();
		}

		public ReferenceSchema(string referenceName, string referenceDescription):this()
		{
			_referenceItemInfo.ReferenceName = referenceName;
			_referenceItemInfo.ReferenceDescription = referenceDescription;

		}
		#endregion

		#region property

		/// <summary>
		/// Get or set referencing info.
		/// </summary>
		public ReferenceItemInfo ReferenceItemInfo
		{
			get{return _referenceItemInfo;}
			set{_referenceItemInfo = value;}
		}

		/// <summary>
		/// Get or set parent reference item
		/// </summary>
		[XmlIgnore]
		public ReferenceSchema Parent
		{
			get{return _parent;}
			set{_parent = value;}
		}

		/// <summary>
		/// Get or set child reference item
		/// </summary>
		public ReferenceSchema Child
		{
			get{return _child;}
			// Assigning a child also sets its Parent back to this node, so the chain can be walked
			// both ways; setting null leaves the old child's Parent unchanged.
			set
			{
				_child = value;
				if(value != null)
				{
					//--> Set parents of the child
					_child.Parent = this;
				}
			}
		}



		#endregion

		/// <summary>
		/// Search reference by itempath
		/// </summary>
		/// <param name="referenceName">search name</param>
		/// <returns></returns>
		public ReferenceSchema Find(string referenceName)
		{
			// Walks only the single Child chain, this node first; returns the first match or null
			// at the chain end.
			if(this.ReferenceItemInfo.ReferenceName == referenceName)
				return this;
			else if (Child == null)
			{
				return null;
			}
			return Child.Find(referenceName);
		}
	}
}
