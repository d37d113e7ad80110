using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using PluginSdk.Tools;

namespace PluginSdk.Persistance
{
    public static class FileSystemTools
    {
        /// <summary>
        /// Пытается удалить каталог физическим удалением вместе со всеми его вложениями и подкаталогами, если возможно (не заблокирован доступ к файлам операционной системой)
        /// </summary>
        /// <param name="path">Файловый путь каталога</param>
        /// <returns>флаг полного успешного удаления каталога</returns>
        public static bool SafelyRemoveDirectory(string path)
        {
            // Any failure, at any depth, is caught here and reported as false. Subdirectories that
            // could not be removed are left in place, and the parent delete then fails too.
            try
            {
                // в рекурсивном вызове пытаемся удалять подкаталоги
                var dirs = Directory.GetDirectories(path);
                // Each subdirectory is tried on its own first, so one locked entry does not stop
                // the removal of its siblings.
                foreach (var subdir in dirs)
                    SafelyRemoveDirectory(subdir);

                // теперь удаляем каталог верхнего уровня
                Directory.Delete(path, true);
            }
            catch (Exception ex) // для совместимости со старыми типами исключений - перехватываем все подряд. Если доступ заблокирован, запись в лог будет полезна
            {
                // The failure is only traced, never rethrown. Callers learn about it only through
                // the return value.
                Trace.WriteLine("Не удалось удалить каталог: " + path + "\nИсключение: " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Пытается удалить файл безопасным образом, перехватывая все исключения и записывая их в лог. Используется для неважных открепляемых файлов
        /// </summary>
        /// <param name="path">Путь к файлу</param>
        public static void SafelyRemoveFile(string path)
        {
            try
            {
                // File.Delete does not throw for a missing file, but it does throw for a locked or
                // read-only one; those failures are only traced.
                File.Delete(path);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Не удалось удалить файл: " + path + "\nИсключение: " + ex.Message);
            }
        }

        /// <summary>
        /// Копирует содержимое каталога рекурсивно
        /// </summary>
        /// <param name="from">Откуда</param>
        /// <param name="to">Куда (может не существовать - будет создан)</param>
        public static void CopyDirectory(string from, string to)
        {
            // This check runs on every level of the recursion. A source subfolder removed during
            // the copy raises this generic exception partway through, leaving the target partly
            // copied.
            if (!Directory.Exists(from)) // from должен существовать
                throw new Exception("Каталог не существует: " + from);

            // When the target already exists, its extra files are kept and files with the same
            // name are overwritten.
            if (!Directory.Exists(to))
                Directory.CreateDirectory(to);

            // сначала все файлы
            var files = Directory.GetFiles(from);
            foreach (var file in files)
            {
                // если файл в целевом каталоге был, он перезаписывается
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            }

            // потом - все подкаталоги
            var subdirs = Directory.GetDirectories(from);
            foreach (var subdir in subdirs)
            {
                // Files are copied before recursing, so the top-level files are already in place
                // if a subfolder fails.
                CopyDirectory(subdir, Path.Combine(to, Path.GetFileName(subdir)));
            }
        }

        /// <summary>
        /// Копирует содержимое потока в другой поток
        /// </summary>
        /// <param name="from">Откуда</param>
        /// <param name="to">Куда</param>
        public static void CopyStream(Stream from, Stream to)
        {
            // A 32 KB buffer is reused for every chunk. The copy starts at the source's current
            // position and leaves both streams open.
            byte[] buffer = new byte[32 * 1024];
            while (true)
            {
                var readed = from.Read(buffer, 0, buffer.Length);
                // Read returns 0 only at end of stream. A short read is not an end, so the loop
                // continues.
                if (readed <= 0)  // больше данных нет
                    break;
                to.Write(buffer, 0, readed);
            }
        }

        /// <summary>
        /// Сохраняет содержимое потока в качестве временного файла с указанным локальным именем (во временном каталоге)
        /// Создает уникальный каталог и сохраняет временный файл там, что браузер отобразил запрошенное локальное имя с расширением
        /// </summary>
        /// <param name="stream">Откуда считывать данные</param>
        /// <param name="fileName">Имя файла</param>
        /// <returns>Имя временного файла</returns>
        public static string WriteStreamAsTempFile(Stream stream, string fileName)
        {
            // создаем имя временного каталога             
            var destinationDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // The new GUID folder gives the file its own directory, so the caller's exact name can
            // be kept without clashing with other temp files.
            if (!Directory.Exists(destinationDirectory))
                Directory.CreateDirectory(destinationDirectory);
            // Добавим в конец имя файла, нулевая длина не вызовет исключения
            fileName = Path.Combine(destinationDirectory, fileName);
            // CreateNew throws if the file exists, which can only happen if fileName resolves
            // outside the new folder.
            using (Stream destStream = new FileStream(fileName, FileMode.CreateNew))
                CopyStream(stream, destStream);
            var info = new FileInfo(fileName);
            // ReadOnly is set only after the write completes; setting it earlier would block the
            // copy. The caller must clear it before deleting the file or its folder.
            info.Attributes |= FileAttributes.ReadOnly | FileAttributes.Temporary;
            return fileName;
        }

        /// <summary>
        /// Получает допустимое имя для объекта файловой системы путем очистки его (имени) от запрещенных символов
        /// </summary>
        /// <param name="initialName">Исходное имя</param>
        /// <returns>финальный валидный путь (не содержащий запрещенных символов)</returns>
        public static string GetCleanFileSystemEntryName(string initialName)
        {
            // Invalid characters are removed rather than replaced, so "a:b" becomes "ab". An
            // all-invalid name yields an empty string.
            StringBuilder result = new StringBuilder(initialName);
            foreach (char invalidFileNameChar in Path.GetInvalidFileNameChars())
                result.Replace(invalidFileNameChar.ToString(), string.Empty);
            foreach (char invalidFileNameChar in Path.GetInvalidPathChars())
                result.Replace(invalidFileNameChar.ToString(), string.Empty);
            return result.ToString();
        }

        /// <summary>
        /// Directory.CreateDirectory already succeeds on an existing path, so the check only skips
        /// a redundant call.
        /// </summary>
        public static void CreateDirectoryIfNotExist(string directory)
        {
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);
        }

        /// <summary>
        /// Открывает файл в монопольном режиме для чтения, но при этом 
        /// допускает произвольный доступ к нему с операцией записи из других процессов
        /// (нужно для блокирования файла во время обработки)
        /// </summary>
        /// <param name="fileName">Имя файла</param>
        public static FileStream OpenFileReadonly(string fileName)
        {
            // FileShare.ReadWrite lets other processes keep writing to the file, so the contents
            // can change while this stream reads.
            return new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }


        /// <summary>
        /// Returns name of free (nonexistent) directory with expected name
        /// </summary>
        /// <param name="parentDirectory">directory to create in</param>
        /// <param name="prefixHint">wished name not ocupied now</param>
        /// <returns>free name for directory</returns>
        public static string GetFreeDirectoryName(string parentDirectory, string prefixHint)
        {
            // The name is only computed, not reserved, so another process can take it before the
            // caller creates the directory.
            if (!Directory.Exists(parentDirectory))
                throw new Exception("Родительский каталог не существует");

            // The hint is cleaned before uniqueness is checked, so the returned name is already
            // free of invalid characters.
            return CommonTools.GetUniqueName(GetCleanFileSystemEntryName(prefixHint), name => Directory.Exists(Path.Combine(parentDirectory, name)));
        }

        /// <summary>
        /// Returns name of free (nonexistent) file with expected name and extension
        /// </summary>
        /// <param name="parentDirectory">directory to create in</param>
        /// <param name="prefixHint">wished name</param>
        /// <param name="extensionWithPoint">wished extension</param>
        /// <returns>free file name</returns>
        public static string GetFreeFileName(string parentDirectory, string prefixHint, string extensionWithPoint)
        {
            if (!Directory.Exists(parentDirectory))
                throw new DirectoryNotFoundException();

            // A null extension is treated as none. The extension is appended both in the existence
            // check and in the result, so "report" with ".txt" is checked as "report.txt".
            var fileExtension = extensionWithPoint ?? string.Empty;
            // Only the bare name is returned, not a full path; the caller must combine it with
            // parentDirectory.
            return CommonTools.GetUniqueName(GetCleanFileSystemEntryName(prefixHint), name => File.Exists(Path.Combine(parentDirectory, name) + fileExtension)) + fileExtension;
        }
    }
}
