/*
 * Describes one controller: connection settings, hardware and firmware strings, resource CRCs,
 * group membership and site contact details. It is stored as a SQLite row and serialized with
 * protobuf.
 */
using ProtoBuf;

using SQLite;

namespace Communication.Models
{
    [ProtoContract]
    public class PlcModel
    {
        /// <summary>
        /// Auto-incremented, so saving a model whose ID is 0 makes SQLite assign a new key.
        /// </summary>
        [PrimaryKey, AutoIncrement, NotNull]
        [ProtoMember(1)]
        public int ID { get; set; }
        [ProtoMember(2)]
        public string NickName { get; set; }
        [ProtoMember(3)]
        public string Name { get; set; }
        [ProtoMember(4)]
        public string Ip { get; set; }
        [ProtoMember(5)]
        public int Port { get; set; }
        [ProtoMember(6)]
        public int NetworkID { get; set; }
        [ProtoMember(7)]
        public int Retries { get; set; }
        [ProtoMember(8)]
        public int TimeOut { get; set; }

        [ProtoMember(9)]
        public string ModelType { get; set; }
        [ProtoMember(10)]
        public string HWRevision { get; set; }
        [ProtoMember(11)]
        public string OSVersion { get; set; }
        [ProtoMember(12)]
        public string BinLib { get; set; }
        [ProtoMember(13)]
        public string Boot { get; set; }
        [ProtoMember(14)]
        public string FactoryBoot { get; set; }

        /// <summary>
        /// A CRC of 0 here and in FontsCRC is the value that a shared package import sets before
        /// saving.
        /// </summary>
        [ProtoMember(15)]
        public int ImagesCRC { get; set; }
        [ProtoMember(16)]
        public int FontsCRC { get; set; }
        /// <summary>
        /// Refers to GroupModel.ID, and is rewritten to the new group key when a shared package is
        /// imported.
        /// </summary>
        [ProtoMember(17)]
        public int GroupID { get; set; }

        [ProtoMember(18)]
        public bool IsInFavorites { get; set; }
        [ProtoMember(19)]
        public bool ViewOnly { get; set; }

        [ProtoMember(20)]
        public string ProjectName { get; set; }
        [ProtoMember(21)]
        public string ContactPerson { get; set; }
        [ProtoMember(22)]
        public string Phone { get; set; }
        [ProtoMember(23)]
        public string Address { get; set; }
        [ProtoMember(24)]
        public string City { get; set; }
        [ProtoMember(25)]
        public string State { get; set; }
        [ProtoMember(26)]
        public string Country { get; set; }
        [ProtoMember(27)]
        public int TimeZone { get; set; }
        [ProtoMember(28)]
        public string Additional { get; set; }

        [ProtoMember(29)]
        public string Location { get; set; }
    }
}
