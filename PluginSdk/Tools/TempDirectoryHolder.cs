using System;
using System.IO;
using PluginSdk.Persistance;

namespace PluginSdk.Tools
{
    /// <summary>
    /// Создает уникальный каталог во временном каталоге пользователя,
    /// а при попытке прервать его время жизни, удаляет всю структуру физически целиком
    /// </summary>
    public class TempDirectoryHolder : IDisposable
    {
        private readonly string _directoryPath;
        public TempDirectoryHolder()
        {
            // The loop repeats until the GUID path is unused, so the folder created next is always
            // new.
            do
            {
                _directoryPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            } while (Directory.Exists(_directoryPath));
            Directory.CreateDirectory(_directoryPath);
        }
        public string DirectoryPath
        {
            get { return _directoryPath; }
        }

        public void Dispose()
        {
            // Removal failures are only traced, so a locked file can leave the folder behind after
            // Dispose.
            FileSystemTools.SafelyRemoveDirectory(_directoryPath);
        }

        public override string ToString()
        {
            return DirectoryPath;
        }
    }
}
