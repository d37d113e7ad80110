namespace UpdateManager.Tools
{
    using System;
    using System.IO;
    using System.Net;
    using Updater.UpdateWorkers;

    /// <summary>
    /// Скачивает файл по URL в каталог; Cancel прерывает идущую загрузку.
    /// </summary>
    public class FileDownloader
    {
        private WebRequest _request;

        public IWebProxy Proxy { get; set; }

        public string DownloadingTo { get; private set; }

        public void Download(string url, string folder)
        {
            DownloadingTo = Path.Combine(folder, Path.GetFileName(new Uri(url).LocalPath));
            _request = WebRequest.Create(url);
            if (Proxy != null) _request.Proxy = Proxy;
            using (WebResponse response = _request.GetResponse())
            using (Stream input = response.GetResponseStream())
            using (FileStream output = File.Create(DownloadingTo))
                NetworkUpdateWorker.CopyStream(input, output);
        }

        public void Cancel()
        {
            if (_request != null) _request.Abort();
        }
    }
}
