/*
 * Controller group stored as a SQLite row and sent with protobuf; the member numbers fix the wire
 * layout.
 */
using ProtoBuf;
using SQLite;

namespace Communication.Models
{
    [ProtoContract]
    public class GroupModel
    {
        [ProtoMember(1)]
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        [ProtoMember(2)]
        public string Name { get; set; }
        [ProtoMember(3)]
        public string Comment { get; set; }
    }
}
