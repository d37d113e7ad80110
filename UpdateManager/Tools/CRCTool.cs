namespace UpdateManager.Communication.IO.Tools
{
    using System.IO;

    /// <summary>
    /// Табличный расчет контрольной суммы CRC32 (полином 0xEDB88320) содержимого файла.
    /// </summary>
    public class CRCTool
    {
        public enum CRCCode { CRC32 }

        private readonly uint[] _table = new uint[256];

        public void Init(CRCCode code)
        {
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                _table[i] = c;
            }
        }

        public ulong GetFastCRCTableCheckSum(string fileName)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in File.ReadAllBytes(fileName)) crc = _table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFF;
        }
    }
}
