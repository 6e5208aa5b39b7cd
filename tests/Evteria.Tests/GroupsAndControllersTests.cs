using System;
using System.Linq;
using Android.Widget;
using Communication.Data;
using Communication.Models;
using Xunit;

namespace Evteria.Tests
{
    /// <summary>
    /// Groups and controllers as a user keeps them: the Groups, AddGroup, Group, AddPlc, PlcInfo and
    /// Favorites screens. The database is shared by the run, so every name here is new.
    /// </summary>
    [Collection("Phone")]
    public class GroupsAndControllersTests
    {
        private readonly PhoneHome _home;

        public GroupsAndControllersTests(PhoneHome home)
        {
            _home = home;
        }

        private static string NewName(string prefix) => prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 6);

        private static GroupModel NewGroup()
        {
            var group = new GroupModel { Name = NewName("Line") };
            Database.Connection.SaveGroupModel(group);
            return group;
        }

        private static PlcModel NewPlc(GroupModel group, int port)
        {
            var plc = new PlcModel { NickName = NewName("press"), Name = "P", Ip = "127.0.0.1", Port = port, NetworkID = Screens.NetworkId(), GroupID = group.ID };
            Database.Connection.AddPlcModel(plc);
            return plc;
        }

        /// <summary>
        /// From Favorites to the Group screen of the group with this name.
        /// </summary>
        private static void OpenGroup(Android.Phone phone, string name)
        {
            phone.Click("groupsButton");
            phone.Choose("groups_list_view", phone.Row("groups_list_view", name));
            phone.WaitIdle();
        }

        [Fact]
        public void AnAddedGroupIsListedAndOpens()
        {
            var name = NewName("Line");
            using (var phone = _home.Registered())
            {
                phone.Click("groupsButton");
                phone.Click("imageView1");
                phone.Type("txtAddGroupName", name);
                phone.Click("bottomButtonRight");
                phone.WaitIdle();

                phone.Choose("groups_list_view", phone.Row("groups_list_view", name));
                phone.WaitIdle();
                Assert.IsType<GroupActivity>(phone.TopActivity);
                Assert.Equal(name, phone.Find<TextView>("groupname").Text);
            }
        }

        [Fact]
        public void DeletingAGroupAfterTheQuestionDeletesItsControllersAndTheirCache()
        {
            using (var phone = _home.Registered())
            {
                var group = NewGroup();
                var plc = NewPlc(group, Screens.FreePort());
                Database.Connection.SaveFontItem(new FontItem { DeviceID = plc.ID });
                Database.Connection.SaveImageItem(new ImageItem { DeviceID = plc.ID });

                phone.Click("groupsButton");
                phone.LongPress("groups_list_view", phone.Row("groups_list_view", group.Name));
                phone.PickMenuItem("Delete");
                Assert.Equal("Delete: Are you sure you want to delete this group?", phone.DialogText());
                phone.PressDialogButton("Yes");
                phone.WaitUntil(() => ((GroupsActivity)phone.TopActivity).GroupList.All(g => g.ID != group.ID));

                Assert.Null(Database.Connection.GetPlcModel("ID", plc.ID.ToString()));
                Assert.Empty(Database.Connection.GetFontItemsByDeviceID(plc.ID));
                Assert.Empty(Database.Connection.GetImageItemsByDeviceID(plc.ID));
            }
        }

        [Fact]
        public void AControllerAddedToAGroupShowsThereAndInFavoritesAsReachable()
        {
            var nickname = NewName("press");
            using (var controller = Screens.Controller())
            using (var phone = _home.Registered())
            {
                var group = NewGroup();
                OpenGroup(phone, group.Name);
                phone.Click("add");
                Assert.Equal(group.Name, phone.Find<Spinner>("groupSpinner").SelectedItem);
                phone.Type("nicknameText", nickname);
                phone.Type("plcNameText", "P1");
                phone.Type("hostText", "127.0.0.1");
                phone.Type("portText", controller.Port.ToString());
                phone.Type("networkIDText", Screens.NetworkId().ToString());
                phone.Check("favoritesCheckBox", true);
                phone.Click("connectionTestButton");
                phone.WaitUntil(() => phone.DialogText() == "Connection Success: Connection to PLC Successful.");
                phone.PressDialogButton("Ok");
                phone.Click("addPlcButton");
                phone.WaitIdle();

                var row = phone.Row("devicelist", nickname);
                phone.WaitUntil(() => ((ImageView)phone.InRow("devicelist", row, Resource.Id.icon)).ImageResource == Resource.Drawable.connectedtouchablesmall);

                phone.Back();
                phone.Back();
                phone.WaitIdle();
                Assert.IsType<FavoritesActivity>(phone.TopActivity);
                row = phone.Row("plcListView", nickname);
                phone.WaitUntil(() => ((ImageView)phone.InRow("plcListView", row, Resource.Id.imageView1)).ImageResource == Resource.Drawable.GreenLogo);
            }
        }

        [Fact]
        public void TheAddScreensCheckTheirFields()
        {
            using (var phone = _home.Registered())
            {
                Database.Connection.DeleteAll<GroupModel>();
                phone.Click("addPlcButton");
                Assert.Equal("Error: Please create a group before adding a PLC.", phone.DialogText());
                phone.PressDialogButton("Ok");
                phone.WaitIdle();
                Assert.IsType<FavoritesActivity>(phone.TopActivity);

                phone.Click("groupsButton");
                phone.Click("imageView1");
                phone.Click("bottomButtonRight");
                Assert.Equal("Enter Group name", phone.LastToast);
                phone.Back();
                phone.Back();

                var taken = NewPlc(NewGroup(), Screens.FreePort());
                phone.Click("addPlcButton");
                phone.Click("addPlcButton");
                Assert.Equal("Enter Nickname", phone.LastToast);
                phone.Type("nicknameText", taken.NickName);
                phone.Click("addPlcButton");
                Assert.Equal("Enter PLC Name", phone.LastToast);
                phone.Type("plcNameText", "P");
                phone.Click("addPlcButton");
                Assert.Equal("Enter Host/IP", phone.LastToast);
                phone.Type("hostText", "127.0.0.1");
                phone.Click("addPlcButton");
                Assert.Equal("PLC not added. Make sure it is not added already.", phone.LastToast);
                Assert.IsType<AddPlcActivity>(phone.TopActivity);
            }
        }

        [Fact]
        public void WhereNothingListensTheTestFailsAndTheGroupShowsTheControllerUnreachable()
        {
            var nickname = NewName("press");
            using (var phone = _home.Registered())
            {
                var group = NewGroup();
                OpenGroup(phone, group.Name);
                phone.Click("add");
                phone.Type("nicknameText", nickname);
                phone.Type("plcNameText", "P1");
                phone.Type("hostText", "127.0.0.1");
                phone.Type("portText", Screens.FreePort().ToString());
                phone.Type("networkIDText", Screens.NetworkId().ToString());
                phone.Click("connectionTestButton");
                phone.WaitUntil(() => phone.DialogText() == "Connection Error: Connection to PLC Failed.");
                phone.PressDialogButton("Ok");
                phone.Click("addPlcButton");
                phone.WaitIdle();

                var row = phone.Row("devicelist", nickname);
                phone.WaitUntil(() => ((ImageView)phone.InRow("devicelist", row, Resource.Id.icon)).ImageResource == Resource.Drawable.disconnectedtouchablesmall);
            }
        }

        [Fact]
        public void PlcInfoReadsTheVersionsRefusesADuplicateSavesAndTheControllerIsDeletedAfterTheQuestion()
        {
            using (var controller = Screens.Controller())
            using (var phone = _home.Registered())
            {
                var group = NewGroup();
                var plc = NewPlc(group, controller.Port);
                var other = NewPlc(group, Screens.FreePort());
                OpenGroup(phone, group.Name);
                phone.Click(phone.InRow("devicelist", phone.Row("devicelist", plc.NickName), Resource.Id.info));
                phone.WaitIdle();

                phone.Click("title_sys");
                phone.Click("refresh_button");
                phone.WaitUntil(() => phone.OpenDialog == null);
                Assert.Equal("V570-57-T40 / V290-19-T40", phone.Find<EditText>("model").Text);
                Assert.Equal("3.12", phone.Find<EditText>("os").Text);

                phone.Click("title_com");
                phone.Type("plcinfo_nickname", other.NickName);
                phone.Click("save_button");
                Assert.Equal("PLC with the same Nickame or IP and Port and Network Id combination already exists", phone.LastToast);
                var nickname = NewName("press");
                phone.Type("plcinfo_nickname", nickname);
                phone.Click("save_button");
                phone.WaitIdle();

                var saved = Database.Connection.GetPlcModel("ID", plc.ID.ToString());
                Assert.Equal((nickname, "A1"), (saved.NickName, saved.HWRevision));
                phone.LongPress("devicelist", phone.Row("devicelist", nickname));
                phone.PickMenuItem("Delete");
                Assert.Equal("Delete: Are you sure you want to delete this PLC?", phone.DialogText());
                phone.PressDialogButton("Yes");
                phone.WaitUntil(() => ((GroupActivity)phone.TopActivity).PlcList.Count == 1);
                Assert.Null(Database.Connection.GetPlcModel("ID", plc.ID.ToString()));
            }
        }
    }
}
