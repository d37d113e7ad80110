/*
 * Reads and builds a compiled reference packet made of two files: ReferenceInfo.xml with its
 * metadata and ReferenceData.xml with its data. An instance is opened on an already unpacked
 * packet folder; it loads the info at construction and streams the data only when asked. The
 * static MakeFromProject does the reverse. It copies a ReferenceProject's data stream and the
 * given info into a temporary folder, then packs that folder into the output packet file.
 */
using System.IO;
using PluginInterfaces.Common;
using PluginSdk.Tools;
using PluginSdk.Persistance;
using ReportContentManaging.Tools;

namespace ProjectFramework.References
{    
    public class CompiledReference
    {
        private const string ReferenceInfoFileName = "ReferenceInfo.xml";
        private const string ReferenceDataFileName = "ReferenceData.xml";

        /// <summary>
        /// Static path helpers exist for MakeFromProject, which has no instance and works on a
        /// temporary folder rather than _baseDir.
        /// </summary>
        private static string GetReferenceInfoFile(string baseDir)
        {
            return Path.Combine(baseDir, ReferenceInfoFileName);
        }

        private static string GetReferenceDataFile(string baseDir)
        {
            return Path.Combine(baseDir, ReferenceDataFileName);
        }

        /// <summary>
        /// Каталог с исходниками ссылки
        /// </summary>
        private readonly string _baseDir;
        private string ReferenceInfoFile { get { return Path.Combine(_baseDir, ReferenceInfoFileName); } }
        private string ReferenceDataFile { get { return Path.Combine(_baseDir, ReferenceDataFileName); } }

        #region Info
        private CompiledReferenceInfo _info;
        public ICompiledReferenceInfo Info { get { return _info; } }
        #endregion


        public CompiledReference(string packetDirectory)
        {
            _baseDir = packetDirectory;
            // The info is read once here; Info afterwards returns this same loaded object.
            LoadInfo();
        }
        private void LoadInfo()
        {
            XmlFileStorer.LoadFromXmlFile(ReferenceInfoFile, out _info);
        }
        public void ReadData(StreamHandleDelegate reader)
        {
            // The stream is open only for the length of the reader call, so the reader must finish
            // with it before returning.
            using (FileStream fs = FileSystemTools.OpenFileReadonly(ReferenceDataFile))
            {
                reader(fs);
            }
        }

        public static void MakeFromProject(ReferenceProject project, CompiledReferenceInfo info, string outputPacketFile)
        {
            // The packet is built inside this block because the temporary folder and its files
            // exist only until the holder is disposed.
            using (TempDirectoryHolder tmpDir = new TempDirectoryHolder())
            {
                project.ReadData(
                    delegate(Stream stream)
                    {
                        // The data file is written while the project's stream is still open inside
                        // its ReadData call.
                        using (FileStream fs = new FileStream(GetReferenceDataFile(tmpDir.DirectoryPath), FileMode.Create))
                        {
                            FileSystemTools.CopyStream(stream, fs);
                        }
                    }
                );

                XmlFileStorer.SaveToXmlFile(GetReferenceInfoFile(tmpDir.DirectoryPath), info);

                // Packing must come after both files are written, or the packet would lack them.
                PacketManager.MakePacketFromFolder(outputPacketFile, tmpDir.DirectoryPath);
            }
        }
    }
}
