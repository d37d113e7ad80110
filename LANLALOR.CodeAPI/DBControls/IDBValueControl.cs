namespace LANLALOR.CodeAPI.DBControls
{
    /// <summary>
    /// Adds a single untyped value for controls that are read and written as one field.
    /// </summary>
    public interface IDBValueControl : IDBControl
    {
        /// <summary>
        /// Свойство, через которое передать значение контроля
        /// </summary>
        object Value { get; set; }
    }
}
