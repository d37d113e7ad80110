/*
 * Turns T into XML and back, from strings or from streams. One XmlSerializer per T comes from
 * XmlSerializersFactory when the generic class is first used. Readers are made with XmlResolver
 * set to null, so external resources named in the XML are not resolved. The Try variants catch any
 * exception and return a fallback value.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace PluginSdk.Persistance
{
    public static class XmlStorer<T> where T : new()
    {
        /// <summary>
        /// A static field in a generic class, so each closed T has its own serializer.
        /// </summary>
        private static readonly XmlSerializer _ser = XmlSerializersFactory.GetSerializer(typeof(T));

        public static T LoadFrom(string xml)
        {
            return (T)_ser.Deserialize(new XmlTextReader(new StringReader(xml)) { XmlResolver = null });
        }
        public static T TryLoadFrom(string xml)
        {
            try
            {
                return LoadFrom(xml);
            }
            catch
            {
                // Fallback: for a class T, default is null, so a new instance is made; for a
                // struct T, its default value is returned.
                return default(T) == null ? Activator.CreateInstance<T>() : default(T);
            }
        }
        public static void SaveTo(T obj, out string xml)
        {
            using (var ms = new MemoryStream())
            {
                _ser.Serialize(ms, obj);
                // Rewinds so the reader starts at the beginning of what was just written.
                ms.Position = 0;
                xml = new StreamReader(ms).ReadToEnd();
            }
        }

        public static T LoadFrom(Stream stream)
        {
            return (T)_ser.Deserialize(new XmlTextReader(stream) { XmlResolver = null });
        }
        public static T TryLoadFrom(Stream stream)
        {
            try
            {
                return LoadFrom(stream);
            }
            catch
            {
                // Same fallback as the string overload: a new instance for classes, the default
                // value for structs.
                return default(T) == null ? Activator.CreateInstance<T>() : default(T);
            }
        }
        public static void SaveTo(T obj, Stream stream)
        {
            _ser.Serialize(stream, obj);
        }
    }
}
