/*
 * Small static helpers: hex text to bytes, and objects to and from protobuf bytes through an
 * in-memory stream.
 */
using System.IO;
using ProtoBuf;
using System.Linq;
using System;

namespace Communication.Models
{
    public class CommunicationUtils
    {
        internal static byte[] HexStringToByteArray(string hex)
        {
            // Only even indices are kept, and each takes two characters parsed as base 16, so
            // "0aFF" gives {0x0A, 0xFF}. With odd length the last Substring runs past the end and
            // throws.
            return Enumerable.Range(0, hex.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                             .ToArray();
        }

        /// <summary>
        /// Serializes with protobuf; Deserialize is its inverse.
        /// </summary>
        public static byte[] Serialize<T>(T obj)
        {
            using (var ms = new MemoryStream()) { Serializer.Serialize(ms, obj); return ms.ToArray(); }
        }
        public static T Deserialize<T>(byte[] data)
        {
            using (var ms = new MemoryStream(data)) { return Serializer.Deserialize<T>(ms); }
        }
    }
}
