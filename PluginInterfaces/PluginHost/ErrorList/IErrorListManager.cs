using System.Windows.Forms;

namespace PluginInterfaces.PluginHost.ErrorList
{
	public interface IErrorListManager
	{
		/// <summary>
		/// The bool result reports whether registration changed the list, e.g. on a duplicate
		/// member.
		/// </summary>
		bool RegisterMember(IErrorListMember member);
		bool UnregisterMember(IErrorListMember member);
		/// <summary>
		/// Members call this after their Failed state is set so the list refreshes.
		/// </summary>
		void MemberStatusChanged(IErrorListMember member);
		void ActivateControl(Control ctrl);
	}
}
