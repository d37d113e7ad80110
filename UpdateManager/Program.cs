/*
 * Entry point of the updater: it first frees its own binaries in the program folder, then shows
 * the startup form. Any command-line argument turns on background mode, in which every startup
 * error ends the program silently instead of showing an error window. Freeing works in two steps:
 * copies left by earlier runs ("*.~") are deleted, then each loaded assembly from the program
 * folder is renamed and copied back under its own name.
 */
namespace UpdateManager
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using WebProxyManager;
    using Tools;

    /// <summary>
    /// Содержит точку входа в программу
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Переименовывает файл из fileName в fileName.~, затем копирует fileName.~ в старое имя fileName
        /// таким образом новое имя fileName оказывается свободно для создания нового файла, а копия
        /// fileName.~ используется для продолжения функционирования программы. Также переименовывается
        /// файл .pdb
        /// </summary>
        private static void unlockBinFile(string fileName)
        {
            // Picks a free backup name: for "a.dll" it tries "a.dll.~", then "a.dll1.~",
            // "a.dll2.~" and so on.
            string newFileName = fileName + ".~";
            int i = 1;
            while (File.Exists(newFileName)) 
            {
                newFileName = fileName + i + ".~";
                i += 1;
            }
            
            File.Move(fileName, newFileName);
            File.Copy(newFileName, fileName);

            // ChangeExtension swaps only the last extension, so "a.dll.~" gives "a.dll.pdb" as the
            // backup symbol file name.
            string pdbFileName = Path.ChangeExtension(fileName, "pdb");
            string newPdbFileName = Path.ChangeExtension(newFileName, "pdb");
            
            if (File.Exists(pdbFileName))
            {
                // The pdb backup name is not made unique by the loop above, and File.Move throws
                // if the target exists, so any old one is removed first.
                if (File.Exists(newPdbFileName)) File.Delete(newPdbFileName);
                File.Move(pdbFileName, newPdbFileName);
                File.Copy(newPdbFileName, pdbFileName);
            }
        }

        private static void cleanOldUnlockedFiles()
        {

            // A file that cannot be deleted, for example one still used by another running copy,
            // is logged and skipped so startup goes on.
            foreach (var item in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.~"))
            {
                try
                {
                    File.Delete(item);
                }
                catch
                {
                    Trace.WriteLine("Cannot delete unlocking file: " + item);
                }
            }
        }

        /// <summary>
        /// Процессит блокирующие разделяемые файлы
        /// </summary>
        private static void processUnlonkingFiles()
        {
            // Cleaning must come before unlocking; otherwise it would try to delete the backups
            // this process has just made and now runs from.
            cleanOldUnlockedFiles();

            string currentDir = AppDomain.CurrentDomain.BaseDirectory;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Case-insensitive prefix match keeps only assemblies loaded from the program
                // folder, leaving framework assemblies alone.
                if (assembly.Location.ToLower().StartsWith(currentDir.ToLower())) 
                {
                    unlockBinFile(assembly.Location);
                }
            }
        }

        /// <summary>
        /// Точка входа в программу
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            // Вызываем стандартные вещи
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            ProgramStateParams.IsBackgroundMode = (args.Length != 0);
            bool isFineStart = false;

            try
            {
                processUnlonkingFiles();
            }
            catch (UnauthorizedAccessException)
            {
                // Caught before the general handler to give a specific message about missing write
                // access to the program folder.
                if (ProgramStateParams.IsBackgroundMode) return;
                FrmErrorInfo.Show(new Exception("Нет доступа на запись в каталог с программой. Обратитесь к вашему системному администратору."));
                return;
            }
            catch (Exception E)
            {
                if (ProgramStateParams.IsBackgroundMode) return;
                FrmErrorInfo.Show(E);
                return;
            }

            try
            {
                // Инициализируем форму установки параметров авторизации прокси
                FrmProxyAuthorization.InitFormInCurrentThread();

                FrmStartup mainForm = new FrmStartup(out isFineStart);
                // The form reports through the out flag whether startup succeeded; on false the
                // message loop is never started.
                if (!isFineStart) return;

                // Определяем режим фона программы
                mainForm.ShowInTaskbar = !ProgramStateParams.IsBackgroundMode;

                // Запускаем программу как обычно...
                Application.Run(mainForm);
            }
            catch (Exception exc)
            {
                if (ProgramStateParams.IsBackgroundMode) return;
                FrmErrorInfo.Show(exc);
            }
        }

        public static string GetPathToMainExeFile()
        {
            // Path of the updated application's executable, which sits next to this program.
            return Path.Combine(Application.StartupPath, ApplicationInfo.ApplicationProccessName);
        }
    }
}
