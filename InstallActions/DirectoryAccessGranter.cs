using System.Security.AccessControl;
using System.Security.Principal;
using System.IO;

namespace InstallActions
{
	/// <summary>
	/// Открывает права доступа к каталогу необходимому для работы системы ЕССО. 
	/// </summary>
	public static class DirectoryAccessGranter
	{
		/// <summary>
		/// Меняет права к каталогу и всем его подкаталогам так, чтобы все пользователи могли
		/// изменять его содержимое (его обновляет программа обновления, запущенная пользователем),
		/// но не права доступа и владельца.
		/// </summary>
		/// <param name="dirPath">Путь к папке</param>
		public static void GrandDirectoryAllUsersAccess(string dirPath)
		{
			DirectoryInfo dirInfo = new DirectoryInfo(dirPath);
			DirectorySecurity dirSecurity = dirInfo.GetAccessControl();

			// идентификатор группы "Все пользователи"
			SecurityIdentifier usersSid = new SecurityIdentifier(
				WellKnownSidType.BuiltinUsersSid, null);

			// добавляем правило доступа на изменение для всей директории
			dirSecurity.AddAccessRule(new FileSystemAccessRule(
				usersSid,
				FileSystemRights.Modify,
				InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
				PropagationFlags.None,
				AccessControlType.Allow));

			// устанавливаем обновленные права доступа
			dirInfo.SetAccessControl(dirSecurity);
		}
	}
}
