using System.Windows.Forms;
using UpdateManager.Tools;

namespace UpdateManager
{
    /// <summary>
    /// Сообщает, что на сервере нет более новой версии программы.
    /// </summary>
    public partial class FrmUpdatesNotFound : Form
    {
        public FrmUpdatesNotFound()
        {
            InitializeComponent();
            Text = "Обновление - " + ApplicationInfo.ApplicationDescription;
        }
    }
}
