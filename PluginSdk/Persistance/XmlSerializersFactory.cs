using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;

namespace PluginSdk.Persistance
{
    /// <summary>
    /// One serializer is cached per type for the life of the process, and all access goes through
    /// _syncRoot.
    /// </summary>
    public static class XmlSerializersFactory
    {
        private static readonly Dictionary<System.Type, XmlSerializer> _serializers = new Dictionary<System.Type, XmlSerializer>();
        private static readonly object _syncRoot = new object();

        /// <summary>
        /// Регистрирует типы объектов, сериализаторы для которых нужно инициировать (так как в коде они не встречаются)
        /// </summary>
        public static void RegisterTypes(System.Type[] types)
        {
            lock (_syncRoot)
            {
                // The early return sits inside the lock, which makes no difference because no
                // shared state has been touched yet.
                if (types == null || types.Length == 0) return;

                List<System.Type> typesToInitialize = new List<System.Type>(types.Length);
                foreach (var type in types)
                {
                    // Types that are already cached, or already taken from this array, are
                    // skipped, so registering them again is harmless.
                    if (_serializers.ContainsKey(type) || typesToInitialize.Contains(type))
                        continue;
                    typesToInitialize.Add(type);
                }

                // FromTypes returns serializers in the same order as its input array, which is
                // what lets the loop pair them by index.
                XmlSerializer[] serializers = XmlSerializer.FromTypes(typesToInitialize.ToArray());
                for (int index = 0; index < serializers.Length; index++)
                    _serializers.Add(typesToInitialize[index], serializers[index]);
            }
        }

        /// <summary>
        /// Получает сериализатор указанного типа. Если еще он не был создан, инициирует процедуру создания сериализатора для типа, 
        /// после чего кэширует его и больше создание для этого типа не выполняется
        /// </summary>
        /// <param name="type">Тип объекта, который нужно сериализовать</param>
        /// <returns>Сериализатор для указанного типа</returns>
        public static XmlSerializer GetSerializer(System.Type type)
        {
            lock(_syncRoot)
            {
                if (!_serializers.ContainsKey(type))
                {
                    Debug.Write("Created serializer for type : " + type.FullName);
                    // The serializer is built while the lock is held, so other callers wait during
                    // this slow first creation.
                    _serializers.Add(type, new XmlSerializer(type));
                }
                return _serializers[type];
            }
        }
    }
}
