using System.Windows.Forms;
using LANLALOR.CodeAPI.References;

namespace LANLALOR.CodeAPI.DBControls.Providers
{
    /// <summary>
    /// Интерфейс на требующие, как таковые, ссылку на справочник.
    /// </summary>
    public interface IReferenceRequirer
    {
        /// <summary>
        /// Fed Reference
        /// </summary>
        ReferenceItem Reference { get; set; }
    }
}
