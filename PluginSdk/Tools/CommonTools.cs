/*
 * General helpers: picking a name that is not yet taken, formatting a date with an optional
 * version, and writing timestamped lines to the trace listeners.
 */
using System;
using System.Diagnostics;

namespace PluginSdk.Tools
{
    public static class CommonTools
    {
        private static readonly object _syncRoot = new object();
        /// <summary>
        /// Returns prefix itself if it is free; otherwise it returns the first free prefix+n,
        /// counting from 1. With "Item" and "Item1" taken, the result is "Item2". The lock keeps
        /// calls from running at the same time.
        /// </summary>
        public static string GetUniqueName(string prefix, UniqueCheckDelegate isExist)
        {
            if (isExist == null) throw new ArgumentNullException("isExist");
            int n;
            lock (_syncRoot)
            {
                n = 1;
                if (!isExist(prefix)) return prefix;
                while (isExist(prefix + n)) n++;
                return prefix + n;
            }
        }
        public static string GetDateVersionPrefix(DateTime date, Version version = null)
        {
            // Gives yyyy-MM-dd, followed by " v" and the version text when a version is passed.
            string d = date.ToString("yyyy-MM-dd");
            string v = version == null ? string.Empty : " v" + version;
            return d + v;
        }
        public static void LogMessage(string message)
        {
            Trace.WriteLine(DateTime.Now + " : " + message);
        }
    }
}
