/*
 * Gives typed access to a DataColumn's ExtendedProperties collection, which holds the column's
 * reference, behaviour and validation settings as plain entries. The constructor fills in a
 * default only for a missing entry and never overwrites one, so wrapping the same column twice, or
 * a column whose settings were already loaded, keeps their values. Each getter parses the entry's
 * ToString form, so text entries such as True or 2 read back like boxed values, and each setter
 * writes straight to the column. Setting Patterns first rewrites MaxLength, ValidCharacters and
 * RegexPattern to that pattern's presets, so custom values must be set after it.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace LANLALOR.CodeAPI.DBObjects.DBDataSetSource.Tools
{
    /// <summary>
    /// Extended propetise of column.
    /// For create extended property usted use:
    /// DataColumn.ExtendedPropetises
    /// For get extended properties usted use property of ColumnExtendedProperites
    /// </summary>
    /// <example>
    /// ColumnExtendedProperites cep = new ColumnExtendedProperites(dataColumn);
    /// cep.IsReferenceValue = true;
    /// cep.RootReferenceName = "Контрагент";
    /// cep.OnlyForDisplay = true;
    /// 
    /// // After usted don't need change value, usted can try:
    /// string rootReffName = cep.RootReferenceName;
    /// </example>
    public class ColumnExtendedProperites
    {
        /// <summary>
        /// Every setting lives in this column's ExtendedProperties and the wrapper keeps no copy,
        /// so two wrappers over one column see each other's changes.
        /// </summary>
        private readonly DataColumn _parentColumn = null;

        /// <summary>
        /// A null column throws NullReferenceException at the first ExtendedProperties access.
        /// </summary>
        public ColumnExtendedProperites(DataColumn parentColumn)
        {
            _parentColumn = parentColumn;
            #region Reference group

            // Only a missing key gets a default; an existing entry keeps whatever type and value
            // it already has.
            if (!_parentColumn.ExtendedProperties.ContainsKey("IsReferenceValue"))
            {
                _parentColumn.ExtendedProperties.Add("IsReferenceValue", false);
            }

            if (!_parentColumn.ExtendedProperties.ContainsKey("RootReferenceName"))
            {
                _parentColumn.ExtendedProperties.Add("RootReferenceName", "");
            }

            if (!_parentColumn.ExtendedProperties.ContainsKey("ReferenceLevel"))
            {
                _parentColumn.ExtendedProperties.Add("ReferenceLevel", 0);
            }

            #endregion

            #region Behavior

            if (!_parentColumn.ExtendedProperties.ContainsKey("OnlyForDisplay"))
            {
                _parentColumn.ExtendedProperties.Add("OnlyForDisplay", false);
            }

            if (!_parentColumn.ExtendedProperties.ContainsKey("ErrorOnValidation"))
            {
                _parentColumn.ExtendedProperties.Add("ErrorOnValidation", "Поле заполнено не верно");
            }

            if (!_parentColumn.ExtendedProperties.ContainsKey("CharacterCasing"))
            {
                // Enums are stored as int so the getter can restore them with int.Parse.
                _parentColumn.ExtendedProperties.Add("CharacterCasing", (int)CharacterCasing.Normal);
            }

            if (!_parentColumn.ExtendedProperties.ContainsKey("ErrorOnEmpty"))
            {
                _parentColumn.ExtendedProperties.Add("ErrorOnEmpty", "Поле обязательно для заполнения");
            }

            // Contains checks keys only, the same as ContainsKey in the other checks.
            if (!_parentColumn.ExtendedProperties.Contains("IsSearchable"))
            {
                _parentColumn.ExtendedProperties.Add("IsSearchable", false);
            }

            #endregion

            #region  Rules

            if (!_parentColumn.ExtendedProperties.ContainsKey("IsRequired"))
            {
                _parentColumn.ExtendedProperties.Add("IsRequired", false);
            }

            if (!_parentColumn.ExtendedProperties.ContainsKey("RegexPattern"))
            {
                _parentColumn.ExtendedProperties.Add("RegexPattern", "");
            }

            if (!_parentColumn.ExtendedProperties.ContainsKey("ValidCharacters"))
            {
                _parentColumn.ExtendedProperties.Add("ValidCharacters", "");
            }

            if (!_parentColumn.ExtendedProperties.ContainsKey("Patterns"))
            {
                // Adding this entry directly does not run SetDefaltValueByRegexPattern, so
                // MaxLength, ValidCharacters and RegexPattern keep what the column already had.
                _parentColumn.ExtendedProperties.Add("Patterns", (int)ColumnRegexPatterns.None);
            }

            #endregion
        }

        #region Reference group

        [Category("Reference")]
        [Description("Является ли значение данной колоки значением из справочника")]
        [DefaultValue(false)]
        public bool IsReferenceValue
        {
            get 
            {
                // bool.Parse accepts only True or False, ignoring case and surrounding spaces; any
                // other stored text throws FormatException.
                return bool.Parse(_parentColumn.ExtendedProperties["IsReferenceValue"].ToString());
            }
            set
            {
                // Stored as a boxed bool; the getter still goes through ToString and parses it.
                _parentColumn.ExtendedProperties["IsReferenceValue"] = value;
            }
        }

        [Category("Reference")]
        [Description("Наименование корневого справочника. Пример: в звязке зависимых справочников <Страна->Область->Район>, корневым справочником является <Страна>")]
        public string RootReferenceName
        {
            get 
            {
                return _parentColumn.ExtendedProperties["RootReferenceName"].ToString();
            }
            set
            {
                _parentColumn.ExtendedProperties["RootReferenceName"] = value;
            }
        }

        [Category("Reference")]
        [Description("Уровень в справочнике. Пример: если в cвязке справочников <Страна->Область->Район> указать 1, то значения данной колонки, должны быть из справочника <Область>")]
        [DefaultValue(0)]
        public int ReferenceLevel
        {
            get 
            {
                // Stored text that is not an integer throws FormatException.
                return int.Parse(_parentColumn.ExtendedProperties["ReferenceLevel"].ToString());
            }
            set 
            {
                _parentColumn.ExtendedProperties["ReferenceLevel"] = value;
            }
        }

        #endregion

        #region Behavior

        [Category("Behavior")]
        [Description("Является ли колонка только для отображения. Т.е. колонка не будет сохранятся на сервере")]
        [DefaultValue(false)]
        public bool OnlyForDisplay
        {
            get 
            {
                return bool.Parse(_parentColumn.ExtendedProperties["OnlyForDisplay"].ToString());
            }
            set 
            {
                _parentColumn.ExtendedProperties["OnlyForDisplay"] = value;
            }
        }


        [Category("Behavior")]
        [Description("Сообщение при неудачной валидации")]
        [DefaultValue("Поле заполнено не верно")]
        public string ErrorOnValidation
        {
            get
            {
                return _parentColumn.ExtendedProperties["ErrorOnValidation"].ToString();
            }
            set
            {
                _parentColumn.ExtendedProperties["ErrorOnValidation"] = value;
            }
        }

        [Category("Behavior")]
        [Description("Поле обязательно для заполнения")]
        public string ErrorOnEmpty
        {
            get
            {
                return _parentColumn.ExtendedProperties["ErrorOnEmpty"].ToString();
            }
            set
            {
                _parentColumn.ExtendedProperties["ErrorOnEmpty"] = value;
            }
        }

        [Category("Behavior")]
        [Description("")]
        [DefaultValue(CharacterCasing.Normal)]
        public CharacterCasing CharacterCasing
        {
            get
            {
                // Any stored integer is cast, even one that matches no CharacterCasing member.
                return (CharacterCasing)int.Parse(_parentColumn.ExtendedProperties["CharacterCasing"].ToString());
            }
            set
            {
                // Stored as int to match the constructor's default and the getter's parse.
                _parentColumn.ExtendedProperties["CharacterCasing"] = (int)value;
            }
        }

        [Category("Behavior")]
        [Description("Может ли участвовать данная колонка в поиске")]
        [DefaultValue(false)]
        public bool IsSearchable
        {
            get
            {
                return bool.Parse(_parentColumn.ExtendedProperties["IsSearchable"].ToString());
            }
            set
            {
                _parentColumn.ExtendedProperties["IsSearchable"] = value;
            }
        }

        #endregion

        #region Rules

        [Category("Rules")]
        [Description("Если установить true, то значения в данной колонке НЕ МОЖЕТ содержать значения: DBNull; null; 0; пустая строка")]
        [DefaultValue(false)]
        public bool IsRequired
        {
            get
            {
                return bool.Parse(_parentColumn.ExtendedProperties["IsRequired"].ToString());
            }
            set
            {
                _parentColumn.ExtendedProperties["IsRequired"] = value;
            }
        }

        [Category("Rules")]
        [Description("Регулярное выражение для валидации колонки")]
        public string RegexPattern
        {
            get
            {
                return _parentColumn.ExtendedProperties["RegexPattern"].ToString();
            }
            set
            {
                _parentColumn.ExtendedProperties["RegexPattern"] = value;
            }
        }

        [Category("Rules")]
        [Description("Допустимые символы для данной колонки")]
        public string ValidCharacters
        {
            get
            {
                return _parentColumn.ExtendedProperties["ValidCharacters"].ToString();
            }
            set
            {
                _parentColumn.ExtendedProperties["ValidCharacters"] = value;
            }
        }

        [Category("Rules")]
        [Description("Список допустимых паттернов")]
        [DefaultValue(ColumnRegexPatterns.None)]
        public ColumnRegexPatterns Patterns
        {
            get
            {
                // Read back from the int that the setter and the constructor store.
                return (ColumnRegexPatterns)int.Parse(_parentColumn.ExtendedProperties["Patterns"].ToString());
            }
            set
            {
                // The presets run before the value is stored, and they run even when the value is
                // unchanged, so assigning the same pattern again discards manual edits to
                // ValidCharacters and RegexPattern.
                SetDefaltValueByRegexPattern(value);
                _parentColumn.ExtendedProperties["Patterns"] = (int)value;
            }
        }
        #endregion Rules

        /// <summary>
        /// Applies one pattern's length, character and regex presets to the column and to this
        /// wrapper. A value with no case here changes nothing, although the setter still stores it.
        /// Only RegNumber sets CharacterCasing, so switching from it to another pattern keeps upper
        /// casing.
        /// </summary>
        private void SetDefaltValueByRegexPattern(ColumnRegexPatterns regexPattern)
        {
            switch (regexPattern)
            {
                #region None
                case ColumnRegexPatterns.None:
                    {
                        // -1 removes the column's length limit, and clearing both strings drops
                        // any earlier character and regex rules.
                        _parentColumn.MaxLength = -1;
                        ValidCharacters = "";
                        RegexPattern = "";
                    }
                    break;
                #endregion

                #region RNN
                case ColumnRegexPatterns.RNN:
                // RNN and BIN share one rule of exactly twelve digits: 123456789012 passes and
                // 12345678901 fails.
                case ColumnRegexPatterns.BIN:
                    {
                        _parentColumn.MaxLength = 12;
                        ValidCharacters = "0123456789";
                        RegexPattern = @"^[0-9]{12}$";
                    }
                    break;
                #endregion

                #region OKPO
                case ColumnRegexPatterns.OKPO:
                    {
                        // MaxLength fits the longer form; ValidCharacters keeps its previous value.
                        // Example: both 12345678 and 123456789012 pass.
                        _parentColumn.MaxLength = 12;
                        RegexPattern = @"^([0-9]{8}|[0-9]{12})$";
                    }
                    break;
                #endregion

                #region Integer
                case ColumnRegexPatterns.Integer:
                    {
                        // Only digits are allowed; there is no regex or length rule for this
                        // pattern, so those of an earlier pattern are cleared.
                        _parentColumn.MaxLength = -1;
                        ValidCharacters = "0123456789";
                        RegexPattern = "";
                    }
                    break;
                #endregion

                #region PostIndex
                case ColumnRegexPatterns.PostIndex:
                    {
                        // Exactly six digits: 123456 passes, while 12345 and 1234567 fail.
                        _parentColumn.MaxLength = 6;
                        ValidCharacters = "0123456789";
                        RegexPattern = @"^[0-9]{6}$";
                    }
                    break;
                #endregion
                #region RegNumber
                case ColumnRegexPatterns.RegNumber:
                    {
                        // Allows up to 128 characters drawn from Latin or Cyrillic capitals,
                        // digits and the separators backslash, pipe, slash, underscore and hyphen,
                        // and forces upper casing on entry.
                        _parentColumn.MaxLength = 128;
                        ValidCharacters = "АБВГДЕЖЗИКЛМНОПРСТУФХЦЧШЩЫЭЮЯABCDEFGHIJJKLMNOPQRSTUVWXYZ0123456789\\|/_-";
                        CharacterCasing = CharacterCasing.Upper;
                        // Accepts a single letter or digit, or 2 to 128 characters whose first and
                        // last are letters or digits, with separators allowed only in between:
                        // AB-12 passes, while -AB and AB/ fail. The longest form is 1 + 126 + 1 =
                        // 128 characters, matching MaxLength.
                        RegexPattern = @"^[A-ZА-Я0-9]{1}([A-ZА-Я0-9\\\|\/_\-]{0,126}[A-ZА-Я0-9]{1})?$";
                    }
                    break;
                #endregion
            }
        }
    }
}
