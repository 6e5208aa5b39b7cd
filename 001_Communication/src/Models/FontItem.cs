/*
 * SQLite row for one font of a device, keyed by an auto-incremented ID, with its CRC and raw
 * header and bitmap bytes.
 */
using SQLite;

namespace Communication.Models
{
    public class FontItem
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int DeviceID { get; set; }
        public int FontIndex { get; set; }
        public int FontCRC { get; set; }
        public byte[] FontHeader { get; set; }
        public byte[] FontBitmaps { get; set; }
    }
}
