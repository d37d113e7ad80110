/*
 * Reads each given XML file as one ReferenceItem and registers it in the supplied References
 * collection, in array order.
 */
using System.IO;
using System.Xml.Serialization;
using LANLALOR.CodeAPI.References;

namespace LANLALOR.CodeAPI.DBReferences.Initializers.Xml
{
    public class XmlReferenceInitializer
    {
        public static void Initialize(string[] files, References.References initedReference)
        {
            // XmlSerializer для объекта описывающего справочник
            XmlSerializer referenceDeserializer = new XmlSerializer(typeof(ReferenceItem));

            //Считываем и добавляем справочники
            for (int i = 0; i < files.Length; i++)
            {
                // Each file is opened read-only and closed once its item is registered; a missing
                // file or malformed XML throws, stops the loop and leaves earlier items
                // registered.
                using (Stream readStream = new FileStream(files[i], FileMode.Open, FileAccess.Read))
                {
                    ReferenceItem item = (ReferenceItem)referenceDeserializer.Deserialize(readStream);
                    initedReference.RegisterReference(item);
                }
            }
        }
    }
}
