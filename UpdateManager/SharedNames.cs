namespace UpdateManager
{
	using System;
	using System.IO;
    using System.Runtime.CompilerServices;
    
    /// <summary>
    /// Содержит имена общих объектов
    /// </summary>
    public static class SharedNames
    {
        /// <summary>
        /// Возвращает имя рабочего мьютекса для текущей программы
        /// </summary>
        public static string ProgramWorkMutexName
        {
            get
            {
                // Backslashes and colons are stripped, so "C:\App\" gives
                // "CAppWORKING_ReportsClientHost", and each install folder gets its own name.
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WORKING_ReportsClientHost")
                    .Replace("\\", "").Replace(":", "");
            }
        }
    }
}
