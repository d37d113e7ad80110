namespace UpdateManager
{
    using System;
    using System.Net;
    using WebProxyManager;
    /// <summary>
    /// Обертка, дописывающая функциональность в сервис, представляющий 
    /// собой прокси
    /// </summary>
    public class ApplicationUpdateServiceWrapper : ApplicationUpdateService.Service, IConnectionTestable
    {
        /// <summary>
        /// Проверяет, есть ли соединеие с текущим сервисом
        /// </summary>
        public void TestConnection()
        {
            // The reply is ignored; the call only has to complete without throwing.
            GetUpdateVersion("Wow");
        }

        protected override WebRequest GetWebRequest(Uri uri)
        {
            HttpWebRequest request = (HttpWebRequest)base.GetWebRequest(uri);
            request.KeepAlive = false;
            request.ProtocolVersion = HttpVersion.Version10;
            // A new group name for each request, with keep-alive off, keeps calls from reusing a
            // pooled connection.
            request.ConnectionGroupName = Guid.NewGuid().ToString();
            return request;
        }
    }
}
