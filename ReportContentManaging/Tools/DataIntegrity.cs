/*
 * Holds a combined SHA-256 digest over any number of streams, merged by XOR, and loads or saves it
 * as XML through XmlStorer. Only the Base64 string form is serialized; the byte array property is
 * ignored by the serializer.
 */
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;
using PluginSdk.Persistance;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace ReportContentManaging.Tools
{
    public class DataIntegrity
    {
        /// <summary>
        /// Null means nothing has been hashed or loaded yet.
        /// </summary>
        private byte[] _dataHash = null;

        [XmlIgnore]
        public byte[] DataHashBytes
        {
            get { return _dataHash; }
            set { _dataHash = value; }
        }

        /// <summary>
        /// Null bytes serialize as an empty string, and an empty or null string loads back as null.
        /// </summary>
        public string DataHash
        {
            get { return _dataHash == null ? string.Empty : Convert.ToBase64String(_dataHash); }
            set
            {
                if (string.IsNullOrEmpty(value))
                    _dataHash = null;
                else
                    _dataHash = Convert.FromBase64String(value);
            }
        }

        /// <summary>
        /// Hashes the stream from its current position to the end. Because the result is combined
        /// by XOR, the order of the streams does not matter, e.g. A then B gives H(A) xor H(B), the
        /// same as B then A; hashing the same content twice cancels it out.
        /// </summary>
        public void HashData(Stream stream)
        {
            byte[] hash;
            using (var sha = SHA256.Create())
                hash = sha.ComputeHash(stream);

            if (_dataHash == null)
                _dataHash = hash;
            else
            {
                // A stored digest of another length, for example one loaded from XML, is truncated
                // or zero-padded to the new hash's length before the XOR.
                if (_dataHash.Length != hash.Length)
                {
                    var oldhash = _dataHash;
                    _dataHash = new byte[hash.Length];
                    for (var i = 0; i < _dataHash.Length; ++i)
                    {
                        _dataHash[i] = i < oldhash.Length ? oldhash[i] : (byte)0;
                    }
                }
                Debug.Assert(_dataHash.Length == hash.Length);
                for (var i = 0; i < _dataHash.Length; ++i)
                    _dataHash[i] ^= hash[i];
            }
        }

        public static DataIntegrity LoadFrom(Stream stream)
        {
            return XmlStorer<DataIntegrity>.LoadFrom(stream);
        }

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "1", 
			Justification="Метод обертка для общего метода сохранения")]
        public void SaveTo(Stream stream)
        {
            XmlStorer<DataIntegrity>.SaveTo(this, stream);
        }
    }
}
