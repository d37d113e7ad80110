using System;
using System.Net;
using System.Windows.Forms;
using UpdateManager.Tools;

namespace UpdateManager
{
    /// <summary>
    /// Показывает текущую и новую версии с описанием обновления; по согласию запускает FrmUpdater.
    /// </summary>
    public partial class FrmUpdatesAvailable : Form
    {
        private readonly IWebProxy _proxy;

        public FrmUpdatesAvailable(string currentVersion, string updateVersion, string updateInfo, IWebProxy proxy)
        {
            InitializeComponent();
            Text = "Обновление - " + ApplicationInfo.ApplicationDescription;
            lblCurrentVersion.Text = "Установленная версия: " + currentVersion;
            lblUpdateVersion.Text = "Новая версия: " + updateVersion;
            txtUpdateInfo.Text = updateInfo;
            _proxy = proxy;
        }

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            FrmUpdater f = new FrmUpdater(_proxy);
            ProgramStateParams.CurrentWindow = f;
            Hide();
            f.ShowDialog();
            Close();
        }
    }
}
