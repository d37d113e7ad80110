namespace WebProxyManager
{
	using System;
	using System.Net;
	using System.Windows.Forms;

	/// <summary>
	/// Asks the user for the proxy login and password. The one instance is made on the UI thread by
	/// InitFormInCurrentThread, so worker threads can show it through Invoke.
	/// </summary>
	public partial class FrmProxyAuthorization : Form
	{
		private static FrmProxyAuthorization _form;

		public FrmProxyAuthorization()
		{
			InitializeComponent();
		}

		public static void InitFormInCurrentThread()
		{
			_form = new FrmProxyAuthorization();
			IntPtr handle = _form.Handle;
		}

		public static NetworkCredential GetCredential(IWin32Window owner)
		{
			NetworkCredential credential = null;
			_form.Invoke((MethodInvoker)delegate
			{
				if (_form.ShowDialog(owner) == DialogResult.OK)
					credential = new NetworkCredential(_form.txtLogin.Text, _form.txtPassword.Text);
			});
			return credential;
		}
	}
}
