namespace UpdateManager.Updater
{
    /// <summary>
    /// Выполняет сравнение версий
    /// </summary>
    public class VersionComparer
    {
        /// <summary>
        /// Сравнивает версии
        /// </summary>
        /// <param name="version1">Первая версия</param>
        /// <param name="version2">Вторая версия</param>
        /// <returns>
        /// 0 - если версии равны
        /// 1 - если version1 новее version2
        /// -1 - если version1 старее version2
        /// </returns>
        public static int Compare(string version1, string version2)
        {
            string[] v1 = version1.Split('.');
            string[] v2 = version2.Split('.');

            // Недостающие части более короткой версии считаются нулями
            for (int i = 0; i < System.Math.Max(v1.Length, v2.Length); i++)
            {
                int p1 = i < v1.Length ? int.Parse(v1[i]) : 0;
                int p2 = i < v2.Length ? int.Parse(v2[i]) : 0;
                if (p1 > p2)
                {
                    // v1 новее v2
                    return 1;
                }
                else
                {
                    if (p1 < p2)
                    {
                        // v2 новее v1
                        return -1;
                    }
                }
            }
            return 0;
        }
    }
}
