/*
 * Progress data for a download: byte counts with a derived percentage, or a given percentage with
 * a status text.
 */
using System;

namespace UpdateManager.Tools
{
    public class DownloadEventArgs : EventArgs
    {
        private int percentDone;
        private string downloadState;
        private long totalFileSize;
        private long currentFileSize;

        public long TotalFileSize
        {
            get { return totalFileSize; }
            set { totalFileSize = value; }
        }

        public long CurrentFileSize
        {
            get { return currentFileSize; }
            set { currentFileSize = value; }
        }

        public DownloadEventArgs(long totalFileSize, long currentFileSize)
        {
            this.totalFileSize = totalFileSize;
            this.currentFileSize = currentFileSize;
            // The percentage is cut toward zero, not rounded: 1023 of 2048 bytes gives 0.4995 ×
            // 100 = 49.95, stored as 49.
            this.percentDone = (int)(((double)currentFileSize / totalFileSize) * 100);
        }

        /// <summary>
        /// Only the status text is set; the percentage and both sizes stay 0.
        /// </summary>
        public DownloadEventArgs(string state)
        {
            downloadState = state;
        }

        public DownloadEventArgs(int percentDone, string state)
        {
            this.percentDone = percentDone;
            downloadState = state;
        }

        public int PercentDone
        {
            get { return percentDone; }
        }

        public string DownloadState
        {
            get { return downloadState; }
        }
    }
}
