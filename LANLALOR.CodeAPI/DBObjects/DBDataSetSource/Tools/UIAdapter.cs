/*
 * Copies validation settings kept in a DataTable column's extended properties onto the controls
 * bound to that column, once, during construction. The constructor walks the provider's binding
 * map, from control to column name, and hands each pair to a setter that branches by control type.
 * Regex text boxes get the pattern directly, and plain text boxes get a TextChanged handler that
 * re-checks the regex. Any other IDBControl gets only the required flag and the error messages.
 */
using System;
using System.Collections;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using LANLALOR.CodeAPI.DBControls;


namespace LANLALOR.CodeAPI.DBObjects.DBDataSetSource.Tools
{
    /// <summary>
    /// Адаптер для настройки связывания UI элементов и источника данных:
    /// - Для текстовых полей меняет регулярные выражения в соответствии с проверками, заданными в ColumnExtendedProperites
    /// </summary>
    public class UIAdapter
    {
        /// <summary>
        /// Инициализация адаптера
        /// </summary>
        /// <param name="dbObjectProvider">Провайдер BDControlsBase</param>
        /// <param name="dataSource">Источник данных</param>
        /// <param name="tableName">Имя таблицы</param>
        public UIAdapter(DBControls.DBObjectProvider dbObjectProvider, DBDataSetSource dataSource, string tableName)
        {
            // Проверки на пустоту
            if (dbObjectProvider == null) throw new ArgumentNullException("dbObjectProvider");
            if (dataSource == null) throw new ArgumentNullException("dataSource");
            if (string.IsNullOrEmpty(tableName)) throw new ArgumentNullException("tableName");
            // Проверка наличия запрашиваемой таблицы
            if (dataSource.Source.Tables.IndexOf(tableName) < 0) throw new IndexOutOfRangeException(String.Format("В источнике данных отстутствует таблица \"{0}\"", tableName));


            DataTable table = dataSource.Source.Tables[tableName];
            IDictionaryEnumerator bindingItem = dbObjectProvider.GetBindedControlsEnumerator();
            while (bindingItem.MoveNext())
            {
                // Each binding key must be a Control and each value's text a column name; any
                // other key type throws InvalidCastException at this cast.
                SetColumnPropertiesToControl((Control)bindingItem.Key, table.Columns[bindingItem.Value.ToString()]);
            }
        }

        /// <summary>
        /// Установка свойств контрола в соответствии с данными из расширенного свойства столбца
        /// </summary>
        /// <param name="control">Контрол для настройки</param>
        /// <param name="sourceColumn">Столбец источника данных</param>
        private static void SetColumnPropertiesToControl(Control control, DataColumn sourceColumn)
        {
            // Класс с расширенными свойствами поля
            ColumnExtendedProperites ep = new ColumnExtendedProperites(sourceColumn);

            // Контрол DBTextBoxRegex
            if (control is DBTextBoxRegex)
            {
                // The DBTextBoxRegex test comes first in the else-if chain, so it wins if a
                // control would also match a later branch.
                DBTextBoxRegex textBox = (DBTextBoxRegex)control;
                textBox.CharacterCasing = ep.CharacterCasing;
                if (ep.Patterns != ColumnRegexPatterns.None)
                {
                    // When a check is configured, the column's regex is used; otherwise the box
                    // accepts all input.
                    textBox.PatternString = ep.RegexPattern;
                    textBox.Pattern = DBTextBoxRegex.Patterns.RegexPattern;
                }
                else
                {
                    textBox.Pattern = DBTextBoxRegex.Patterns.All;
                }
                textBox.IsRequired = ep.IsRequired;
                textBox.ValidCharacters = ep.ValidCharacters;
                textBox.ErrorOnValidating = ep.ErrorOnValidation;
                textBox.ErrorOnEmpty = ep.ErrorOnEmpty;

                // A DataColumn MaxLength of -1, meaning no limit, or of 0 leaves the control's own
                // limit unchanged.
                if (sourceColumn.MaxLength > 0)
                    textBox.MaxLength = (sourceColumn.MaxLength);
            }
            // Контрол DBTextBox
            else if (control is DBTextBox)
            {
                DBTextBox textBox = (DBTextBox)control;
                textBox.CharacterCasing = ep.CharacterCasing;
                textBox.IsRequired = ep.IsRequired;
                textBox.ErrorOnValidating = ep.ErrorOnValidation;
                textBox.ErrorOnEmpty = ep.ErrorOnEmpty;

                if (sourceColumn.MaxLength > 0)
                    textBox.MaxLength = (sourceColumn.MaxLength);

                if (ep.Patterns != ColumnRegexPatterns.None)
                {
                    // The extended properties are stored in Tag so the shared static handler can
                    // find this box's regex; putting anything else in Tag later breaks the cast in
                    // textBox_TextChanged.
                    textBox.Tag = ep;
                    textBox.TextChanged += textBox_TextChanged;
                }
            }
            // Остальные
            else if (control is IDBControl)
            {
                // Other controls get no pattern, casing or length, only the required flag and the
                // messages.
                IDBControl dBControl = (IDBControl)control;
                dBControl.IsRequired = ep.IsRequired;
                dBControl.ErrorOnEmpty = ep.ErrorOnEmpty;
                dBControl.ErrorOnValidating = ep.ErrorOnValidation;
            }
        }

        /// <summary>
        /// Проверка регуляркой
        /// </summary>
        private static void textBox_TextChanged(object sender, EventArgs e)
        {
            DBTextBox textBox = (DBTextBox)sender;
            ColumnExtendedProperites ep = (ColumnExtendedProperites)textBox.Tag;
            // Regex.IsMatch accepts a match anywhere in the text unless the pattern is anchored,
            // so a partial match counts as valid.
            textBox._isValid = Regex.IsMatch(textBox.Text, ep.RegexPattern);
            // ValueChanged is raised after the flag is written, so listeners read the new
            // validity.
            textBox.FireValueChanged();
        }
    }
}
