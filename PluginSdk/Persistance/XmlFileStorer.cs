/*
 * Loads and saves objects as XML files by opening a file stream and passing it to XmlStorer<T>.
 * The plain load throws on failure, while the tolerant load falls back to a new object. Saving
 * writes to a temporary file first.
 */
using System.IO;

namespace PluginSdk.Persistance
{
    public static class XmlFileStorer
    {
        public static void LoadFromXmlFile<T>(string fileName, out T ret) where T: new()
        {
            using (var fs = FileSystemTools.OpenFileReadonly(fileName))
            {
                ret = XmlStorer<T>.LoadFrom(fs);
            }
        }
        public static void LoadFromXmlFileOrCreateNew<T>(string fileName, out T ret) where T: new()
        {
            if (File.Exists(fileName))
            {
                using (FileStream fs = FileSystemTools.OpenFileReadonly(fileName))
                {
                    // A file that exists but cannot be read gives a fallback object through
                    // TryLoadFrom instead of an exception.
                    ret = XmlStorer<T>.TryLoadFrom(fs);
                }
            } 
            else
                ret =  default(T) == null ? new T() : default(T);
        }
        public static void SaveToXmlFile<T>(string fileName, T obj) where T: new()
        {
            // The XML is first written in full to name.tmp. The old file is deleted and the
            // temporary file renamed only after serialization has finished, so a save that throws
            // leaves the existing file in place.
            var tmpFileName = fileName + ".tmp";
            using (FileStream fs = new FileStream(tmpFileName, FileMode.Create))
            {
                XmlStorer<T>.SaveTo(obj, fs);
            }
            File.Delete(fileName);
            File.Move(tmpFileName, fileName);
        }
    }
}
