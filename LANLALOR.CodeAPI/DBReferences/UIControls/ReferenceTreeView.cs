using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using LANLALOR.CodeAPI.DBReferences;
using LANLALOR.CodeAPI.References;
using SIL.FieldWorks.Common.Controls;

namespace LANLALOR.CodeAPI.DBReferences.UIControls
{
	/// <summary>
	/// Summary description for ReferenceTreeView.
	/// </summary>
	public class ReferenceTreeView : SIL.FieldWorks.Common.Controls.TriStateTreeView, LANLALOR.CodeAPI.DBControls.Providers.IReferenceRequirer
	{
		#region private data

		//--> Source reference
		private ReferenceItem	_reference			= null;
		//--> Selected reference
		private ReferenceItem _selectedReference	= new ReferenceItem();
		//--> Requred to refresh the tree
		protected bool		_isRefreshTreeRequired = true;
		#endregion

		#region private vars
		private	StringBuilder _displayedText	= null;
		#endregion

		/// <summary>
		/// Get or set reference
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ReferenceItem Reference
		{
			get{return _reference;}
			set
			{
				// A null reference is stored but the existing nodes are left as they are.
				_reference = value;

				if(_reference == null)
					return;

				// Rebuilds the tree from scratch; any previous check states are lost.
				Nodes.Clear();


				for(int i=0;i<_reference.Items.Count; i++)
				{
					TreeNode tn = new TreeNode(_reference.Items[i].Text);
					// Node Name holds the value text so Nodes.Find can locate it when SelectedItem
					// is set; values must be non-null and unique among siblings.
					tn.Name = _reference.Items[i].Value.ToString();
					tn.Tag = _reference.Items[i].Value;
					//--- Search down
					SearchDownReference(_reference.Items[i], tn);
					Nodes.Add(tn);
				}
			}
		}

		/// <summary>
		/// Recursive search for childs while Reference get set
		/// </summary>
		/// <param name="referenceItem"></param>
		/// <param name="parentNode"></param>
		private void SearchDownReference(ReferenceItem referenceItem, TreeNode parentNode)
		{
			for(int i=0;i<referenceItem.Items.Count; i++)
			{
				TreeNode tn = new TreeNode(referenceItem.Items[i].Text);
				tn.Name = referenceItem.Items[i].Value.ToString();
				tn.Tag = referenceItem.Items[i].Value;
				//--- Search down
				SearchDownReference(referenceItem.Items[i], tn);
				parentNode.Nodes.Add(tn);
			}
		}

		/// <summary>
		/// Get or set selected item
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ReferenceItem SelectedItem
		{
			get{return GetReferenceFromTree();}
			set
			{
				_selectedReference = value;
				if(_selectedReference == null)
					return;

				for (int i=0;i<_selectedReference.Items.Count;i++)
				{
					// Searches only this level, not the whole tree, so the selected hierarchy must
					// mirror the tree path.
					TreeNode[] tna = Nodes.Find(_selectedReference.Items[i].Value.ToString(),false);
					
					// Zero or duplicate matches mean the selection does not fit the loaded tree.
					if(tna.Length != 1)
					{
						throw new InvalidOperationException("В работе справочников возникла ошибка.");
					}

					// Only leaves are checked directly; parents get their state from the tri-state
					// control's propagation of child states.
					if(_selectedReference.Items[i].Items.Count == 0)
					{
						SetChecked(tna[0], CheckState.Checked);
					}

					SearchDownSelectedItem(_selectedReference.Items[i],tna[0]);
				}
			}
		}

		/// <summary>
		/// Recursive search for childs while SelectedItem set
		/// </summary>
		/// <remarks>
		/// This implementing not generic and assume tnNode exists in current tree
		/// </remarks>
		/// <param name="referenceItem"></param>
		/// <param name="parentNode"></param>
		private void SearchDownSelectedItem(ReferenceItem referenceItem, TreeNode parentNode)
		{
			for (int i=0;i<referenceItem.Items.Count;i++)
			{
				TreeNode[] tna = parentNode.Nodes.Find(referenceItem.Items[i].Value.ToString(),false);
					
				if(tna.Length != 1)
				{
					throw new InvalidOperationException("В работе справочников возникла ошибка.");
				}
				if(referenceItem.Items[i].Items.Count == 0)
				{
					SetChecked(tna[0], CheckState.Checked);
				}

				SearchDownSelectedItem(referenceItem.Items[i],tna[0]);
			}
		}

		/// <summary>
		/// Get selected reference item
		/// </summary>
		/// <returns>selected item</returns>
		public ReferenceItem GetReferenceFromTree()
		{
			ReferenceItem ret = new ReferenceItem();

			for(int i=0;i<Nodes.Count;i++)
			{
				// GreyChecked parents are included so partially selected branches still lead down
				// to their checked leaves.
				if(GetChecked(Nodes[i]) == CheckState.Checked || GetChecked(Nodes[i]) == CheckState.GreyChecked)
				{
					ReferenceItem ri = new ReferenceItem();
					ri.Text = Nodes[i].Text;
					ri.Value = Nodes[i].Tag;

					//--- Search down
					SearchDownReferenceFromTree(ri, Nodes[i]);
					ret.Items.Add(ri);
				}
			}

			return ret;
		}

		/// <summary>
		/// Search down for ReferenceFromTree
		/// </summary>
		/// <param name="referenceItem"></param>
		/// <param name="parentNode"></param>
		private void SearchDownReferenceFromTree(ReferenceItem referenceItem, TreeNode parentNode)
		{
			for(int i=0;i<parentNode.Nodes.Count; i++)
			{
				if(GetChecked(parentNode.Nodes[i]) == CheckState.Checked || GetChecked(parentNode.Nodes[i]) == CheckState.GreyChecked)
				{
					ReferenceItem ri = new ReferenceItem();
					ri.Text = parentNode.Nodes[i].Text;
					ri.Value = parentNode.Nodes[i].Tag;
					//--- Search down
					SearchDownReferenceFromTree(ri, parentNode.Nodes[i]);
					referenceItem.Items.Add(ri);
				}
			}
		}

		/// <summary>
		/// Get selected items at requred levels
		/// </summary>
		/// <example>
		/// 'A' root with 'B' and 'C' childs cals GetSeletedAtLevel(0) returns 
		/// collecion with one item - 'A'
		/// 
		/// 'A' root with 'B' and 'C' childs cals GetSeletedItemsByDepth(1) returns 
		/// collecion with two items - 'B' and 'C'
		/// 
		/// </example>
		/// <param name="depthLevel"></param>
		/// <returns></returns>
		public ReferenceItemCollection GetSeletedItemsByDepth(int depthLevel)
		{
			ReferenceItemCollection ric = new ReferenceItemCollection();
			SearchDownGetItemsByDepth(ric, SelectedItem, 0, depthLevel);
			return ric;
		}

		/// <summary>
		/// Level 0 yields the root's direct items, level 1 their children, and so on; items sharing
		/// a Value already added are skipped.
		/// </summary>
		public void SearchDownGetItemsByDepth(ReferenceItemCollection distItems, ReferenceItem sourceItem, int curLevel, int requiredLevel)
		{
			if(curLevel == requiredLevel)
			{
				for (int i=0;i<sourceItem.Items.Count;i++)
				{
					// Assumes the collection's object indexer returns null when no item has that
					// Value.
					if(distItems[sourceItem.Items[i].Value] == null)
						distItems.Add(sourceItem.Items[i]);
				}
			}
			else
			{
				for (int i=0;i<sourceItem.Items.Count;i++)
				{
					SearchDownGetItemsByDepth(distItems, sourceItem.Items[i], curLevel + 1, requiredLevel);
				}
			}
		}

		/// <summary>
		/// Flattens the checked tree in depth-first order, e.g. A with checked child B gives "A; B;
		/// ", with a trailing separator.
		/// </summary>
		public string GetDisplayText()
		{
			_displayedText = new StringBuilder();
			// Also replaces the stored selection with the current tree state.
			_selectedReference = GetReferenceFromTree();
			if(_selectedReference == null)
				return "";
			
			for(int i=0;i<_selectedReference.Items.Count;i++)
			{
				_displayedText.Append(_selectedReference.Items[i].Text+"; ");
				SearchDownRefresh(_selectedReference.Items[i]);		
			}

			return _displayedText.ToString();
		}

		private void SearchDownRefresh(ReferenceItem referenceItem)
		{
			for(int i=0;i<referenceItem.Items.Count;i++)
			{
				_displayedText.Append(referenceItem.Items[i].Text+"; ");
				SearchDownRefresh(referenceItem.Items[i]);		
			}
		}


	}
}
