/*
 * SQLite row for one device image, keyed by an auto-incremented ID, holding its index, CRC, 8-bpp
 * pixel bytes, dimensions and bit count.
 */
using SQLite;

namespace Communication.Models
{
    public class ImageItem
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int DeviceID { get; set; }
        public int Index { get; set; }
        public int Crc { get; set; }
        public byte[] Data8bpp { get; set; }
        public int Dx { get; set; }
        public int Dy { get; set; }
        public int Bits { get; set; }
    }
}
