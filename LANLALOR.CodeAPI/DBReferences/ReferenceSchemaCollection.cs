/*
 * A list of reference schemas that rejects null on Add, Insert and the indexed set, and adds
 * lookup by reference name. The string indexer checks only the top-level schemas. Find also walks
 * each schema's chain of children through ReferenceSchema.Find and returns the first match in list
 * order.
 */
using System;
using System.Collections.Generic;

namespace LANLALOR.CodeAPI.DBReferences
{
	/// <summary>
	/// Collection class of reference
	/// </summary>
	public class ReferenceSchemaCollection : List<ReferenceSchema>
	{
		private void ProcessAddingItem(ReferenceSchema item)
		{
			if(item == null)
				throw new ArgumentNullException("item");

		}

		private void ProcessRemovingItem(ReferenceSchema item)
		{
		}

		#region public methods&properties

		public ReferenceSchema this[string referenceName]
		{
			get 
			{
				for(int i=0;i<Count;i++)
				{
					if(this[i].ReferenceItemInfo.ReferenceName == referenceName)
						return this[i];
				}
				// A missing name gives null, not an exception.
				return null; 
			}
		}


		public new ReferenceSchema this[int index] 
		{
			get { return base[index]; }
			set
			{
				// For an out-of-range index the hooks are skipped, so base[index] throws
				// ArgumentOutOfRangeException before any null check.
				if (index >= 0 && index < Count)
				{
					ProcessRemovingItem(base[index]);
					ProcessAddingItem(value);
				}

				base[index] = value;
			}
		}

		/// <summary>
		/// These members hide the List members with new, so calls made through a
		/// List&lt;ReferenceSchema&gt; reference skip the null check.
		/// </summary>
		public new void Add(ReferenceSchema referenceItem)
		{
			ProcessAddingItem(referenceItem);
			base.Add(referenceItem);
		}
	
		public new void Clear()
		{
			base.Clear();
		}

		public new void Insert(int index, ReferenceSchema item)
		{
			ProcessAddingItem(item);
			base.Insert(index, item);
			
		}

		public new void Remove(ReferenceSchema item)
		{
			ProcessRemovingItem(item);
			base.Remove(item);
		}

		public new void RemoveAt(int index)
		{
			ProcessRemovingItem(this[index]);
			base.RemoveAt(index);
		}

		public ReferenceSchema Find(string referenceName)
		{
			for(int i=0;i<Count;i++)
			{
				ReferenceSchema res;
				res = this[i].Find(referenceName);
				if(res != null)
					return res;
			}
			return null;
		}
		#endregion

	}
}
