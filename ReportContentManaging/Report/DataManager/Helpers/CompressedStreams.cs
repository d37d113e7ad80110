/*
 * Reads and writes stored streams that may be gzip-compressed, and tells the two kinds apart by a
 * fixed 16-byte GUID marker at the start. WriteStream puts the marker in front of the gzip data
 * when asked to compress. ReadStream checks for the marker and hands the reader either a
 * decompressing view or the raw stream.
 */
using System;
using System.IO.Compression;
using PluginInterfaces.Common;
using PluginSdk.Persistance;

namespace ReportContentManaging.Report.DataManager.Helpers
{
    public static class CompressedStreams
    {
        private static readonly Guid _compressedSid = new Guid("3e34ffe9-14b0-432c-8acb-f69e37f544ee");

        private static bool checkCompressedStream(System.IO.Stream s)
        {
            // The stream must be seekable. On a short read or a different GUID it rewinds to 0,
            // but on a match it stays just after the marker, where the gzip data begins.
            s.Position = 0;
            var header = new byte[_compressedSid.ToByteArray().Length];
            var read = s.Read(header, 0, header.Length);
            if (read != header.Length)
            {
                s.Position = 0;
                return false;
            }
            var id = new Guid(header);
            if (id != _compressedSid)
            {
                s.Position = 0;
                return false;
            }
            return true;
        }

        public static void ReadStream(System.IO.Stream s, StreamHandleDelegate reader)
        {
            if (checkCompressedStream(s))
            {
                // leaveOpen is true, so disposing the gzip wrapper does not close the caller's
                // stream.
                using (var z = new GZipStream(s, CompressionMode.Decompress, true))
                {
                    reader(z);
                }
                
            }
            else
            {
                reader(s);
            }
        }

        public static void WriteStream(System.IO.Stream src, System.IO.Stream dst, bool compress)
        {
            if (compress)
            {
                var marker = _compressedSid.ToByteArray();
                dst.Write(marker, 0, marker.Length);
                // Disposing the gzip stream writes its final block before the method returns, and
                // leaveOpen keeps dst usable.
                using (var s = new GZipStream(dst, CompressionMode.Compress, true))
                {
                    FileSystemTools.CopyStream(src, s);
                }
            }
            else FileSystemTools.CopyStream(src, dst);
        }
    }
}
