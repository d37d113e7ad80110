namespace WebProxyManager
{
	using System;
	using System.Configuration;
	using System.Net;
	using System.Threading;
	using System.Web.Services.Protocols;

	using Control = System.Windows.Forms.Control;

	public static class WebProxyManager
	{
		/// <summary>
		/// Per-user configuration of the running program: proxy and uploads settings are kept there.
		/// </summary>
		public static Configuration GetConfiguration()
		{
			return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
		}
	}

	public class ProxyAuthorizationRequiredException : Exception
	{
		public ProxyAuthorizationRequiredException(string message, Exception innerException) : base(message, innerException) { }
	}

	public class ConnectionAbortedByUser : Exception
	{
		public ConnectionAbortedByUser(string message) : base(message) { }
	}

	public static class WebServiceConnectionTester
	{
		/// <summary>
		/// Calls service.TestConnection on a pool thread, polling cancelState meanwhile. A proxy asking
		/// for authorization (407) is answered through FrmProxyAuthorization when interactive, otherwise
		/// reported as ProxyAuthorizationRequiredException; any other failure is rethrown.
		/// </summary>
		public static ConnectionTestResult TestConnection<T>(T service, bool interactive, Control owner, ICancelState cancelState)
			where T : HttpWebClientProtocol, IConnectionTestable
		{
			while (true)
			{
				Exception error = null;
				ManualResetEvent done = new ManualResetEvent(false);
				ThreadPool.QueueUserWorkItem(delegate
				{
					try { service.TestConnection(); }
					catch (Exception ex) { error = ex; }
					done.Set();
				});
				while (!done.WaitOne(100))
				{
					if (!cancelState.CancelPending) continue;
					service.Abort();
					return ConnectionTestResult.CanceledByUser;
				}
				WebException webError = error as WebException;
				HttpWebResponse response = webError == null ? null : webError.Response as HttpWebResponse;
				if (response == null || response.StatusCode != HttpStatusCode.ProxyAuthenticationRequired)
				{
					if (error != null) throw error;
					return ConnectionTestResult.Success;
				}
				if (!interactive)
					throw new ProxyAuthorizationRequiredException("Прокси-сервер требует авторизации.", error);
				NetworkCredential credential = FrmProxyAuthorization.GetCredential(owner);
				if (credential == null) return ConnectionTestResult.CanceledByUser;
				service.Proxy = WebRequest.GetSystemWebProxy();
				service.Proxy.Credentials = credential;
			}
		}
	}
}
