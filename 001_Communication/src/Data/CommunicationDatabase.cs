using System.Collections.Generic;
using System.Linq;
using Communication.Models;
using Evteria.IOC;
using SQLite;

namespace Communication.Data
{
    /// <summary>
    /// The app's data: groups, controllers and each controller's cached fonts and images, kept in
    /// the SQLite connection that the platform's ISQLite hands over. Screens call it from worker
    /// tasks too, so every call holds the one lock.
    /// </summary>
    public class CommunicationDatabase
    {
        static readonly object locker = new object();
        readonly SQLiteConnection database;

        public CommunicationDatabase()
        {
            database = IOCContainer.Get<ISQLite>().GetConnection();
            SetSystemDataIfNotExist();
        }

        public void DeleteAll<T>()
        {
            lock (locker)
            {
                database.DeleteAll<T>();
            }
        }

        /// <summary>
        /// Creates the tables that are missing; existing rows are kept.
        /// </summary>
        public void SetSystemDataIfNotExist()
        {
            lock (locker)
            {
                database.CreateTable<GroupModel>();
                database.CreateTable<PlcModel>();
                database.CreateTable<FontItem>();
                database.CreateTable<ImageItem>();
            }
        }

        /// <summary>
        /// Group ID 1 is where a controller goes when its group is not found.
        /// </summary>
        public void SetDefaultGroupIfNotExist()
        {
            lock (locker)
            {
                if (database.Find<GroupModel>(1) == null)
                {
                    database.Execute("INSERT INTO GroupModel (ID, Name, Comment) VALUES (?, ?, ?)", 1, "Default", "");
                }
            }
        }

        public void Vacuum()
        {
            lock (locker)
            {
                database.Execute("VACUUM");
            }
        }

        /// <summary>
        /// Inserts a group with ID 0, which then holds its new ID; otherwise updates it.
        /// </summary>
        public void SaveGroupModel(GroupModel group)
        {
            lock (locker)
            {
                if (group.ID == 0)
                    database.Insert(group);
                else
                    database.Update(group);
            }
        }

        public List<GroupModel> GetGroupModels()
        {
            lock (locker)
            {
                return database.Table<GroupModel>().ToList();
            }
        }

        public GroupModel GetGroupModelById(int id)
        {
            lock (locker)
            {
                return database.Find<GroupModel>(id);
            }
        }

        /// <summary>
        /// Deletes the group together with its controllers and their cached fonts and images.
        /// </summary>
        public void DeleteGroupModelExtra(int groupId)
        {
            lock (locker)
            {
                foreach (var plc in database.Table<PlcModel>().Where(p => p.GroupID == groupId).ToList())
                    DeletePlcModel(plc.ID);
                database.Delete<GroupModel>(groupId);
            }
        }

        /// <summary>
        /// Inserts a controller with ID 0, which then holds its new ID; otherwise updates it.
        /// </summary>
        public void SavePlcModel(PlcModel plc)
        {
            lock (locker)
            {
                if (plc.ID == 0)
                    database.Insert(plc);
                else
                    database.Update(plc);
            }
        }

        /// <summary>
        /// Returns the number of rows added: 0 when another controller has the same nickname, or
        /// the same IP, port and network ID.
        /// </summary>
        public int AddPlcModel(PlcModel plc)
        {
            lock (locker)
            {
                if (CheckPlcExists(plc.NickName, plc.Ip, plc.Port.ToString(), plc.NetworkID.ToString(), plc.ID.ToString()))
                    return 0;
                return database.Insert(plc);
            }
        }

        /// <summary>
        /// True when a controller other than excludeId has the nickname, or the IP, port and
        /// network ID.
        /// </summary>
        public bool CheckPlcExists(string nickName, string ip, string port, string networkId, string excludeId)
        {
            lock (locker)
            {
                return database.ExecuteScalar<int>(
                    "SELECT COUNT(*) FROM PlcModel WHERE ID <> ? AND (NickName = ? OR (Ip = ? AND Port = ? AND NetworkID = ?))",
                    excludeId, nickName, ip, port, networkId) > 0;
            }
        }

        public List<PlcModel> GetPlcModels()
        {
            lock (locker)
            {
                return database.Table<PlcModel>().ToList();
            }
        }

        public IEnumerable<PlcModel> GetFavoritesPlcModels()
        {
            lock (locker)
            {
                return database.Table<PlcModel>().Where(p => p.IsInFavorites).ToList();
            }
        }

        public IEnumerable<PlcModel> GetPlcModelByGroupID(int groupId)
        {
            lock (locker)
            {
                return database.Table<PlcModel>().Where(p => p.GroupID == groupId).ToList();
            }
        }

        /// <summary>
        /// The first controller whose column (a PlcModel property name) holds the value, or null.
        /// </summary>
        public PlcModel GetPlcModel(string column, string value)
        {
            lock (locker)
            {
                var mapped = database.GetMapping<PlcModel>().FindColumnWithPropertyName(column);
                return database.Query<PlcModel>("SELECT * FROM PlcModel WHERE \"" + mapped.Name + "\" = ? LIMIT 1", value).FirstOrDefault();
            }
        }

        /// <summary>
        /// Deletes the controller and its cached fonts and images.
        /// </summary>
        public void DeletePlcModel(int id)
        {
            lock (locker)
            {
                DeletePlcCache(id);
                database.Delete<PlcModel>(id);
            }
        }

        public void DeletePlcCache(int plcId)
        {
            lock (locker)
            {
                database.Execute("DELETE FROM FontItem WHERE DeviceID = ?", plcId);
                database.Execute("DELETE FROM ImageItem WHERE DeviceID = ?", plcId);
            }
        }

        public IEnumerable<ImageItem> GetImageItemsByDeviceID(int deviceId)
        {
            lock (locker)
            {
                return database.Table<ImageItem>().Where(i => i.DeviceID == deviceId).ToList();
            }
        }

        public ImageItem GetImageItemsByDeviceIDAndCRC(int crc, int deviceId)
        {
            lock (locker)
            {
                return database.Table<ImageItem>().FirstOrDefault(i => i.DeviceID == deviceId && i.Crc == crc);
            }
        }

        public ImageItem GetImageItemsDeviceIDAndIndex(int deviceId, int index)
        {
            lock (locker)
            {
                return database.Table<ImageItem>().FirstOrDefault(i => i.DeviceID == deviceId && i.Index == index);
            }
        }

        /// <summary>
        /// The device's fonts in the order they were saved.
        /// </summary>
        public IEnumerable<FontItem> GetFontItemsByDeviceID(int deviceId)
        {
            lock (locker)
            {
                return database.Table<FontItem>().Where(f => f.DeviceID == deviceId).OrderBy(f => f.ID).ToList();
            }
        }

        public void SaveFontItem(FontItem font)
        {
            lock (locker)
            {
                database.Insert(font);
            }
        }

        public void SaveImageItem(ImageItem image)
        {
            lock (locker)
            {
                database.Insert(image);
            }
        }
    }
}
