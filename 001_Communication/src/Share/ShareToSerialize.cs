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


        [ProtoMember(1)]
        public List<GroupModel> GroupModels { get; set; }

        [ProtoMember(2)]
        public List<PlcModel> PlcModels { get; set; }


        /// <summary>
        /// Replaces the local database with this package. Fonts and images are wiped too, and the
        /// CRCs are reset to 0 so they are fetched again. Each group gets a new ID on save, and
        /// only controllers whose GroupID matched the old group ID are carried over. Controllers
        /// pointing at a missing group are dropped. A null list throws after the tables have
        /// already been deleted.
        /// </summary>
        public void SetCurrentShareToDB()
        {
            Connection.DeleteAll<GroupModel>();
            Connection.DeleteAll<PlcModel>();
            Connection.DeleteAll<FontItem>();
            Connection.DeleteAll<ImageItem>();
            Connection.SetSystemDataIfNotExist();
            foreach (var group in GroupModels)
            {
                int oldId = group.ID;
                // Setting ID to 0 lets AutoIncrement assign a new ID, which is read back from
                // group.ID once the save is done.
                group.ID = 0;
                Connection.SaveGroupModel(group);
                int newId = group.ID;
                foreach (var plc in PlcModels.Where(plc => plc.GroupID == oldId))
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
