using System;

namespace LANLALOR.CodeAPI.DBControls
{
    /// <summary>
    /// Common contract that lets the adapter set required flags and error texts without knowing the
    /// concrete control.
    /// </summary>
    public interface IDBControl
    {
        /// <summary>
        /// Поле является обязательным
        /// </summary>
        bool IsRequired { get; set; }

        /// <summary>
        /// Контрол корректно заполнен
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Контрол не заполнен
        /// </summary>
        bool IsEmpty { get; }

        /// <summary>
        /// Сообщение при несоблюдении правил заполненности поля
        /// </summary>
        string ErrorOnValidating { get; set; }

        /// <summary>
        /// Сообщение при незаполненном обязательном поле
        /// </summary>
        string ErrorOnEmpty { get; set; }

        /// <summary>
        /// Включение/выключение редактирования контрола
        /// </summary>
        bool EnableEdit { get; set; }

        /// <summary>
        /// Событие изменения значения контрола
        /// </summary>
        event EventHandler ValueChanged;
    }
}
