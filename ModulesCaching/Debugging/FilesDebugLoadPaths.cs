/*
 * Keeps an ordered list of directories that are searched first for files when debugging, so an
 * assembly can be loaded from outside the plugin package. The static constructor fills the list
 * once from a text file next to the application, and ReigsterDirectory puts a directory at the
 * front. GetFilePath returns the first existing match, and InstalledPlugin.GetWorkControl uses
 * that path in place of the modules directory.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace ModulesCaching.Debugging
{
    /// <summary>
    /// Статический класс. Определяет пути поиска файлов для загрузки при отладке.
    /// Пути ищутся согласно приоритету в порядке регистрации.
    /// Пути считываются из файла
    /// binDirectory/FilesSearchPaths.txt
    /// Каждый путь располагается на отдельной строке.
    /// </summary>
    /// <remarks>
    /// Пока поддерживаются только сборки
    /// </remarks>
    public static class FilesDebugLoadPaths
    {
        /// <summary>
        /// Index 0 is searched first.
        /// </summary>
        private static readonly List<string> _directories = new List<string>();

        /// <summary>
        /// If reading fails, the error is only traced, and any lines read before it stay in the
        /// list.
        /// </summary>
        static FilesDebugLoadPaths()
        {
            try
            {

                // Загрузка из файла
                var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FilesSearchPaths.txt");

                if (File.Exists(file))
                {
                    using (var reader = new StreamReader(file))
                    while (true)
                    {
                        var line = reader.ReadLine();
                        if (line == null)
                            break;
                        // Empty lines are skipped, but lines are not trimmed, so a line of spaces
                        // is still added.
                        if (string.IsNullOrEmpty(line))
                            continue;

                        // A missing directory is only reported and still added, so it can be used
                        // once it exists.
                        Trace.WriteLineIf(!Directory.Exists(line), "Не найден путь: " + line);

                        _directories.Add(line);
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Не удалось загрузить список путей к файлам для отладки : " + e);
            }

        }

        /// <summary>
        /// Moves an existing entry to the front instead of adding a copy: registering B in [A, B]
        /// gives [B, A].
        /// </summary>
        public static void ReigsterDirectory(string directory)
        {
            if (_directories.Contains(directory))
                _directories.Remove(directory);

            _directories.Insert(0, directory);
        }

        public static string GetFilePath(string fileName)
        {
            foreach (var directory in _directories)
            {
                // If combining the path throws, for example on invalid characters, the error is
                // traced and the search goes on to the next directory.
                try
                {
                    var path = Path.Combine(directory, fileName);

                    if (File.Exists(path))
                        return path;
                }
                catch (Exception e)
                {
                    Trace.WriteLine("Путь к файлам для отладки не верен: " + e);
                }
            }

            // An empty string means not found, and the caller then keeps the normal package path.
            return string.Empty;
        }
    }
}
