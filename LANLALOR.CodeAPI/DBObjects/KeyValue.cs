namespace LANLALOR.CodeAPI.DBObjects
{
    /// <summary>
    /// A key field's name with its value.
    /// </summary>
    public class KeyValue
    {
        public KeyValue(string key, object value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; private set; }
        public object Value { get; private set; }
    }
}
