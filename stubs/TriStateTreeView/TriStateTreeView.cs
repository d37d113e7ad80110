// Stand-in for SIL.FieldWorks.Common.Controls.TriStateTreeView (outside code, not served):
// a TreeView with check marks whose parents show Checked, Unchecked or GreyChecked (some children checked).
using System.Collections.Generic;
using System.Windows.Forms;

namespace SIL.FieldWorks.Common.Controls
{
	public class TriStateTreeView : TreeView
	{
		public enum CheckState { Unchecked, Checked, GreyChecked }

		private readonly Dictionary<TreeNode, CheckState> _states = new Dictionary<TreeNode, CheckState>();

		public TriStateTreeView()
		{
			CheckBoxes = true;
		}

		public CheckState GetChecked(TreeNode node)
		{
			CheckState state;
			return _states.TryGetValue(node, out state) ? state : CheckState.Unchecked;
		}

		/// <summary>Sets the node and all its children, then recomputes the parents.</summary>
		public void SetChecked(TreeNode node, CheckState state)
		{
			SetDown(node, state);
			for (TreeNode parent = node.Parent; parent != null; parent = parent.Parent)
			{
				bool all = true, none = true;
				foreach (TreeNode child in parent.Nodes)
				{
					CheckState s = GetChecked(child);
					all &= s == CheckState.Checked;
					none &= s == CheckState.Unchecked;
				}
				SetOne(parent, all ? CheckState.Checked : none ? CheckState.Unchecked : CheckState.GreyChecked);
			}
		}

		private void SetDown(TreeNode node, CheckState state)
		{
			SetOne(node, state);
			foreach (TreeNode child in node.Nodes)
				SetDown(child, state);
		}

		private void SetOne(TreeNode node, CheckState state)
		{
			_states[node] = state;
			if (node.Checked != (state != CheckState.Unchecked))
				node.Checked = state != CheckState.Unchecked;
			node.ForeColor = state == CheckState.GreyChecked ? System.Drawing.Color.Gray : ForeColor;
		}

		// A click on the check box or the space key toggles the node (a grey node becomes checked).
		protected override void OnAfterCheck(TreeViewEventArgs e)
		{
			if (e.Action != TreeViewAction.Unknown)
				SetChecked(e.Node, GetChecked(e.Node) == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked);
			base.OnAfterCheck(e);
		}
	}
}
