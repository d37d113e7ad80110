namespace UpdateManager.Updater.Exceptions
{
    /// <summary>
    /// Исключение, которое генерируется при обновлении. Предназначен для
    /// случая, когда известно, что данный случай возникает при взаимодействии
    /// программы с пользователем.
    /// </summary>
    [global::System.Serializable]
    public class UpdateAbsentException : global::System.Exception
    {
        // Конструктор для возможности сериализации исключения
        public UpdateAbsentException(
            global::System.Runtime.Serialization.SerializationInfo si,
            global::System.Runtime.Serialization.StreamingContext sc
            ) : base(si, sc) { }

        // Конструктор с заданием сообщения
        public UpdateAbsentException(string message) : base(message) { }
    }
}
