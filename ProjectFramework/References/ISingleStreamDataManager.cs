/*
 * Reads data through a caller-supplied stream handler and writes data to a given stream.
 */
using System.IO;
using PluginInterfaces.Common;

namespace ProjectFramework.References
{
    public interface ISingleStreamDataManager
    {
        void ReadData(StreamHandleDelegate reader);
        void WriteData(Stream stream);
    }
}
