namespace LANLALOR.CodeAPI.DBObjects
{
    public interface IDBIdentifiersManager
    {
        /// <summary>
        /// Новый ключ для строки
        /// </summary>
        /// <param name="tableName">Таблица в которой надо создать ключ</param>
        /// <returns>Новые значения ключа. Для прямого формирования и работы</returns>
        KeyValue[] NewIDs(string tableName);

        /// <summary>
        /// Names of the columns forming the table's key, matching the values that NewIDs returns.
        /// </summary>
        string[] GetKeyFields(string tableName);
    }
}
