using System;
using System.Data;
using LANLALOR.CodeAPI.DBObjects;

namespace LANLALOR.CodeAPI.DBControls.Providers
{
    /// <summary>
    /// Интерфейс на получение данных по полю/полям
    /// </summary>
    public interface IDBObject
    {
        /// <summary>
        /// Свойство, предоставляющее доступ к полям. Интерфейсный аналог таблицы/датасета
        /// </summary>
        /// <param name="colName">Имя поля</param>
        /// <returns>Значение поля</returns>
        Object this[String colName] { get; set; }

        /// <summary>
        /// Столбцы объекта
        /// </summary>
        DataColumnCollection Columns { get; }
    }
}
