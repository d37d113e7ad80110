/*
 * Walks the DataSet of a DBDataSetSource table by table, row by row and cell by cell. Each value
 * is checked against rules read from its column's extended properties: display-only columns are
 * skipped, required columns must be non-empty, and non-empty values must use only the allowed
 * characters and match the pattern. Each level keeps only the child results that carry an error,
 * so a level passes when its array is empty or null. Only cell results carry a message text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using LANLALOR.CodeAPI.DBObjects.DBDataSetSource.Tools;

namespace LANLALOR.CodeAPI.DBObjects.DBDataSetSource
{
    public class DataSetSourceValidator
    {

        private DBDataSetSource _dataSetSource = null;


        public DataSetSourceValidator(DBDataSetSource dataSetSource)
        {
            _dataSetSource = dataSetSource;
        }

        public DBDataSetSource DataSetSource
        {
            get { return _dataSetSource; }
            set
            {
                _dataSetSource = value;
            }
        }

        public DataSetValidationError ValidateDataSet()
        {
            List<TableValidationError> errorTables = new List<TableValidationError>();
            // The source and its DataSet must both be set, because they are read here without a
            // null check.
            for (int i = 0; i < _dataSetSource.Source.Tables.Count; i++)
            {
                TableValidationError errorTable = ValidateTable(_dataSetSource.Source.Tables[i]);
                if (errorTable.HasError)
                {
                    errorTables.Add(errorTable);
                }
            }
            return new DataSetValidationError(errorTables.ToArray());
        }

        public TableValidationError ValidateTable(DataTable table)
        {
            List<RowValidationError> errorRows = new List<RowValidationError>();
            for (int r = 0; r < table.Rows.Count; r++)
            {
                RowValidationError errorRow = ValidateRow(table.Rows[r]);
                if (errorRow.HasError)
                {
                    errorRows.Add(errorRow);
                }
            }
            return new TableValidationError(errorRows.ToArray());
        }

        public RowValidationError ValidateRow(DataRow row)
        {
            DataTable table = row.Table;
            // A deleted row is not saved and its values cannot be read, so it has no errors.
            if (row.RowState == DataRowState.Deleted) return new RowValidationError();
            List<CellValidationError> cellErrors = new List<CellValidationError>();
            for (int c = 0; c < table.Columns.Count; c++)
            {
                // The indexer reads the row's current or proposed value, so the check covers edits
                // not yet accepted.
                CellValidationError cellError = ValidateCell(table.Columns[c], row[c]);
                if (cellError.HasError)
                {
                    cellErrors.Add(cellError);
                }
            }
            return new RowValidationError(cellErrors.ToArray());
        }

        public CellValidationError ValidateCell(DataColumn dataColumn, object value)
        {
            ColumnExtendedProperites EP = new ColumnExtendedProperites(dataColumn);
            if (EP.OnlyForDisplay) return new CellValidationError();
            // Required columns are checked first. An optional empty value returns before the
            // character and pattern checks, so those checks never see an empty value. For example,
            // with ValidCharacters "0123456789", "" in an optional column passes and "12a" fails.
            if (EP.IsRequired)
            {
                //обязательные поля
                if (IsValueEmpty(value)) return new CellValidationError("Поле не заполнено (поле является обязательным для заполнения)");
            }
            else if (IsValueEmpty(value))
            {
                //необязательные и пустые значения проходят
                return new CellValidationError();
            }
            //если указаны допустимые символы
            if (!string.IsNullOrEmpty(EP.ValidCharacters))
            {
                // The character check runs before the pattern, and the first failure decides the
                // result. Both failures give the same ErrorOnValidation text.
                if (!IsAllCharactersValid(value.ToString(), EP.ValidCharacters))
                {
                    // HasError depends only on the message, so an empty ErrorOnValidation makes
                    // this failure count as no error.
                    return new CellValidationError(EP.ErrorOnValidation);
                }
            }
            //если указан шаблон
            if (!string.IsNullOrEmpty(EP.RegexPattern))
            {
                if (!IsRegexMatch(value.ToString(), EP.RegexPattern))
                {
                    return new CellValidationError(EP.ErrorOnValidation);
                }
            }
            return new CellValidationError();
        }

        /// <summary>
        /// Является ли значение пустым?
        /// </summary>
        public bool IsValueEmpty(object value)
        {
            // Becomes true only after a conversion succeeds, which separates "converted to
            // non-zero" from "could not convert".
            bool convertable = false;
            if (value == null || Convert.IsDBNull(value)) return true;
            if (value is string)
            {
                // Whitespace-only text such as "   " is empty, while "0" is not.
                if (string.IsNullOrEmpty((string)value) || value.ToString().Trim() == "") return true;
                // Text is not judged by its number, so an all-zero code is not empty.
                return false;
            }
            // Dates and Guids do not convert to decimal; a set one is not empty.
            if (value is DateTime || value is Guid) return false;
            // Other values that do not convert make the conversion throw, which is swallowed here.
            try
            {
                // For example, int 0 and double 0.0 are empty, and 3 or -2.5 is not.
                // InvariantCulture fixes how values that go through formatting are read.
                if (Convert.ToDecimal(value, CultureInfo.InvariantCulture) == 0)
                    return true;
                convertable = true;
            }
            catch { }
            // Only null, DBNull, strings, dates, Guids and values convertible to decimal are
            // supported; booleans convert, so false counts as empty.
            if (!convertable)
                throw new ArgumentException(string.Format("DataSetSourceValidator: Функция не поддерживает тип \"{0}\"", value.GetType().ToString()), "value");
            return false;
        }

        /// <summary>
        /// Является ли значение допустимым
        /// </summary>
        public bool IsAllCharactersValid(string value, string validCharacters)
        {
            // Every character must appear in validCharacters, and an empty value passes. For
            // example, "12a" against "0123456789" fails at 'a'.
            for (int i = 0; i < value.Length; i++)
            {
                if (validCharacters.IndexOf(value[i]) <= -1) return false;
            }
            return true;
        }


        /// <summary>
        /// Проверка на соответствие
        /// </summary>
        public bool IsRegexMatch(string value, string pattern)
        {
            // IsMatch succeeds on a match anywhere in the value unless the pattern is anchored, so
            // \d+ matches "a1". An invalid pattern throws ArgumentException, and the pattern is
            // parsed anew on each call.
            return new Regex(pattern).IsMatch(value);
        }

    }

    /// <summary>
    /// The result for one cell. It counts as an error exactly when the message is non-empty.
    /// </summary>
    public class CellValidationError
    {
        private string _message = "";

        public CellValidationError() { }

        public CellValidationError(string message)
        {
            _message = message;
        }

        public string Message 
        { 
            get
            {
                return _message;
            }
        }

        public bool HasError
        {
            get
            {
                return !string.IsNullOrEmpty(_message);
            }
        }
    }
    /// <summary>
    /// The result for one row, holding only its failing cells. Message is always empty, so the text
    /// lives in the cell results.
    /// </summary>
    public class RowValidationError
    {
        private CellValidationError[] _cellErrors = null;

        public RowValidationError() { }

        public RowValidationError(CellValidationError[] cellErrors)
        {
            _cellErrors = cellErrors;
        }

        public CellValidationError[] CellErrors 
        {
            get { return _cellErrors; }
            set { _cellErrors = value; }
        }

        public string Message
        {
            get
            {
                return "";
            }
        }

        public bool HasError
        {
            get
            {
                // A null array from the parameterless constructor and an empty array both mean the
                // row passed.
                return _cellErrors != null && _cellErrors.Length > 0;
            }
        }
    }

    /// <summary>
    /// The result for one table, holding only its failing rows. As with rows, Message is always
    /// empty.
    /// </summary>
    public class TableValidationError
    {
        private RowValidationError[] _rowErrors = null;

        public TableValidationError() { }

        public TableValidationError(RowValidationError[] rowErrors)
        {
            _rowErrors = rowErrors;
        }
        public RowValidationError[] RowErrors
        {
            get { return _rowErrors; }
            set { _rowErrors = value; }
        }

        public string Message
        {
            get
            {
                return "";
            }
        }

        public bool HasError
        {
            get
            {
                return _rowErrors != null && _rowErrors.Length > 0;
            }
        }
    }

    /// <summary>
    /// The top-level result, holding only the tables that failed. HasError is the single flag to
    /// check after ValidateDataSet.
    /// </summary>
    public class DataSetValidationError
    {
        private TableValidationError[] _tableErrors = null;

        public DataSetValidationError() { }

        public DataSetValidationError(TableValidationError[] tableErrors)
        {
            _tableErrors = tableErrors;
        }

        public TableValidationError[] TableErrors
        {
            get { return _tableErrors; }
            set { _tableErrors = value; }
        }

        public string Message
        {
            get
            {
                return "";
            }
        }

        public bool HasError
        {
            get
            {
                return _tableErrors != null && _tableErrors.Length > 0;
            }
        }
    }
}
