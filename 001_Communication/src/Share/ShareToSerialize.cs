using static Communication.Data.Database;
using Communication.Models;
using ProtoBuf;
using System.Collections.Generic;
using System.Linq;

namespace Communication.Share
{
    /// <summary>
    /// Package holding all groups and controllers, serialized with protobuf. The member numbers
    /// must stay the same for existing packages to load.
    /// </summary>
    [ProtoContract]
    public class ShareToSerialize
    {
        public ShareToSerialize()
        { }


        /// <summary>
        /// Start empty: protobuf writes nothing for an empty list, so a package without groups or
        /// controllers reads back as these empty lists.
        /// </summary>
        [ProtoMember(1)]
        public List<GroupModel> GroupModels { get; set; } = new List<GroupModel>();

        [ProtoMember(2)]
        public List<PlcModel> PlcModels { get; set; } = new List<PlcModel>();


        /// <summary>
        /// Replaces the local database with this package. Fonts and images are wiped too, and the
        /// CRCs are reset to 0 so they are fetched again. Each group gets a new ID on save, and
        /// only controllers whose GroupID matched the old group ID are carried over. Controllers
        /// pointing at a missing group are dropped.
        /// </summary>
        public void SetCurrentShareToDB()
        {
            Connection.DeleteAll<GroupModel>();
            Connection.DeleteAll<PlcModel>();
            Connection.DeleteAll<FontItem>();
            Connection.DeleteAll<ImageItem>();
            Connection.SetSystemDataIfNotExist();
            // Grouped by the old IDs first, so a controller already moved to a new group ID is not
            // taken again by a later group whose old ID equals that new ID.
            var plcsByOldGroup = PlcModels.ToLookup(plc => plc.GroupID);
            foreach (var group in GroupModels)
            {
                int oldId = group.ID;
                // Setting ID to 0 lets AutoIncrement assign a new ID, which is read back from
                // group.ID once the save is done.
                group.ID = 0;
                Connection.SaveGroupModel(group);
                int newId = group.ID;
                foreach (var plc in plcsByOldGroup[oldId])
                {
                    plc.GroupID = newId;
                    plc.ID = 0;
                    plc.FontsCRC = 0;
                    plc.ImagesCRC = 0;
                    Connection.SavePlcModel(plc);
                }
            }
            // Run again after the import so the required system rows and the default group exist
            // even when the package lacks them.
            Connection.SetSystemDataIfNotExist();
            Connection.SetDefaultGroupIfNotExist();
        }

        public static ShareToSerialize GetCurrentShareToSerialize()
        {
            return new ShareToSerialize { GroupModels = Connection.GetGroupModels(), PlcModels = Connection.GetPlcModels() };
        }
    }
}
