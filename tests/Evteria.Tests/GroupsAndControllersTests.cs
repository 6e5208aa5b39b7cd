/*
 * Drives the group and controller screens through a phone session from the PhoneHome fixture, and
 * checks both what the screens show and what Database.Connection keeps. Helpers write groups and
 * controllers straight into the database, so a test can start with data already in place.
 * OpenGroup then reaches a Group screen by the group's name. Work the screens finish in the
 * background, such as connection tests, reachability icons and deletes, is awaited with WaitUntil
 * before anything is asserted. Two tests measure side effects directly: one counts event handlers
 * by reflection, and one counts TCP connections to a local listener.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using Android.Views;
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

        /// <summary>
        /// xUnit passes in the Phone collection's fixture. Tests in one collection run one after
        /// another, so no two of them drive the phone at the same time.
        /// </summary>
        public GroupsAndControllersTests(PhoneHome home)
        {
            _home = home;
        }

        private static string NewName(string prefix) => prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 6);

        private static GroupModel NewGroup()
        {
            var group = new GroupModel { Name = NewName("Line") };
            // Later code reads group.ID from this same object, for example as a controller's
            // GroupID and when checking the group's deletion.
            Database.Connection.SaveGroupModel(group);
            return group;
        }

        private static PlcModel NewPlc(GroupModel group, int port)
        {
            // The controller points at loopback on the given port. Callers pass a listening port
            // for a reachable controller, or Screens.FreePort() for one where nothing answers.
            var plc = new PlcModel { NickName = NewName("press"), Name = "P", Ip = "127.0.0.1", Port = port, NetworkID = Screens.NetworkId(), GroupID = group.ID };
            Database.Connection.AddPlcModel(plc);
            return plc;
        }

        /// <summary>
        /// From Favorites to the Group screen of the group with this name.
        /// </summary>
        private static void OpenGroup(Android.Phone phone, string name)
        {
            // Starts from Favorites: the groups button opens the group list, and Row gives the
            // position of the row showing this name.
            phone.Click("groupsButton");
            phone.Choose("groups_list_view", phone.Row("groups_list_view", name));
            // Lets the Group screen finish opening before the caller touches its views.
            phone.WaitIdle();
        }

        [Fact]
        public void AnAddedGroupIsListedAndOpens()
        {
            var name = NewName("Line");
            using (var phone = _home.Registered())
            {
                phone.Click("groupsButton");
                // imageView1 on the Groups screen opens AddGroup, and bottomButtonRight there
                // saves the typed name.
                phone.Click("imageView1");
                phone.Type("txtAddGroupName", name);
                phone.Click("bottomButtonRight");
                phone.WaitIdle();

                phone.Choose("groups_list_view", phone.Row("groups_list_view", name));
                phone.WaitIdle();
                // Choosing the new row must open GroupActivity titled with the same name, which
                // shows the save reached the rebuilt list.
                Assert.IsType<GroupActivity>(phone.TopActivity);
                Assert.Equal(name, phone.Find<TextView>("groupname").Text);
            }
        }

        [Fact]
        public void DeletingAGroupAfterTheQuestionDeletesItsControllersAndTheirCache()
        {
            using (var phone = _home.Registered())
            {
                // The group is created after the phone is up, and it is listed when the Groups
                // screen is opened below.
                var group = NewGroup();
                var plc = NewPlc(group, Screens.FreePort());
                // Font and image items keyed by the controller's ID are expected to disappear
                // along with the group.
                Database.Connection.SaveFontItem(new FontItem { DeviceID = plc.ID });
                Database.Connection.SaveImageItem(new ImageItem { DeviceID = plc.ID });

                phone.Click("groupsButton");
                phone.LongPress("groups_list_view", phone.Row("groups_list_view", group.Name));
                phone.PickMenuItem("Delete");
                // Nothing may be removed before Yes is pressed on this question.
                Assert.Equal("Delete: Are you sure you want to delete this group?", phone.DialogText());
                phone.PressDialogButton("Yes");
                // The delete finishes asynchronously. The wait ends once the Groups screen's own
                // GroupList holds no entry with this ID, and only then is the database checked.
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
            // The controller's Port is typed into the form, so the connection test below reaches a
            // listener.
            using (var controller = Screens.Controller())
            using (var phone = _home.Registered())
            {
                var group = NewGroup();
                OpenGroup(phone, group.Name);
                phone.Click("add");
                // Opening AddPlc from a group preselects that group in the spinner.
                Assert.Equal(group.Name, phone.Find<Spinner>("groupSpinner").SelectedItem);
                phone.Type("nicknameText", nickname);
                phone.Type("plcNameText", "P1");
                phone.Type("hostText", "127.0.0.1");
                phone.Type("portText", controller.Port.ToString());
                phone.Type("networkIDText", Screens.NetworkId().ToString());
                // Ticking favorites is what puts the controller on the Favorites screen checked at
                // the end.
                phone.Check("favoritesCheckBox", true);
                phone.Click("connectionTestButton");
                // The connection test answers in the background, so the test waits for the result
                // dialog instead of reading it at once.
                phone.WaitUntil(() => phone.DialogText() == "Connection Success: Connection to PLC Successful.");
                phone.PressDialogButton("Ok");
                phone.Click("addPlcButton");
                phone.WaitIdle();

                var row = phone.Row("devicelist", nickname);
                // The row icon is set by a reachability check, so the wait polls the icon's
                // resource until it is the connected one.
                phone.WaitUntil(() => ((ImageView)phone.InRow("devicelist", row, Resource.Id.icon)).ImageResource == Resource.Drawable.connectedtouchablesmall);

                // Two Backs go from the Group screen through Groups to Favorites, where the green
                // logo must mark the same controller.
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
                // With no groups at all, the add button on Favorites shows this error and leaves
                // Favorites on top.
                Database.Connection.DeleteAll<GroupModel>();
                phone.Click("addPlcButton");
                Assert.Equal("Error: Please create a group before adding a PLC.", phone.DialogText());
                phone.PressDialogButton("Ok");
                phone.WaitIdle();
                Assert.IsType<FavoritesActivity>(phone.TopActivity);
                // A second press followed by Back must also end on Favorites.
                phone.Click("addPlcButton");
                phone.Back();
                phone.WaitIdle();
                Assert.IsType<FavoritesActivity>(phone.TopActivity);

                phone.Click("groupsButton");
                phone.Click("imageView1");
                // An empty group name is refused with a toast only, and two Backs return to
                // Favorites.
                phone.Click("bottomButtonRight");
                Assert.Equal("Enter Group name", phone.LastToast);
                phone.Back();
                phone.Back();

                // A new group lets AddPlc open, and the controller in it supplies a nickname
                // already in use.
                var taken = NewPlc(NewGroup(), Screens.FreePort());
                phone.Click("addPlcButton");
                // Each press reports the first empty field as a toast, in order: nickname, PLC
                // name, host. With all three filled, the duplicate nickname is refused and AddPlc
                // stays open.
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
                // Nothing listens on a free port, so both the connection test and the later
                // reachability check fail.
                phone.Type("portText", Screens.FreePort().ToString());
                phone.Type("networkIDText", Screens.NetworkId().ToString());
                phone.Click("connectionTestButton");
                phone.WaitUntil(() => phone.DialogText() == "Connection Error: Connection to PLC Failed.");
                phone.PressDialogButton("Ok");
                // A failed test does not block the add: the controller is still saved and listed,
                // with the disconnected icon.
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
                // plc points at the listener. other, on a free port, only supplies a nickname that
                // the save must refuse.
                var plc = NewPlc(group, controller.Port);
                var other = NewPlc(group, Screens.FreePort());
                OpenGroup(phone, group.Name);
                // The info button inside the controller's row opens PlcInfo for it.
                phone.Click(phone.InRow("devicelist", phone.Row("devicelist", plc.NickName), Resource.Id.info));
                phone.WaitIdle();
                // PlcInfo opens with the soft keyboard hidden and the layout panned.
                Assert.Equal(SoftInput.StateHidden | SoftInput.AdjustPan, phone.TopActivity.Window.SoftInputMode);

                // A port far beyond the valid range must give the error dialog from both the test
                // and refresh buttons. Each button is clicked and its dialog dismissed in turn.
                phone.Type("plcinfo_port", "99999999999");
                foreach (var button in new[] { "test_button", "refresh_button" })
                {
                    phone.Click(button);
                    phone.WaitUntil(() => phone.DialogText() == "Connection Error: Connection to PLC Failed.");
                    phone.PressDialogButton("Ok");
                }
                phone.Type("plcinfo_port", controller.Port.ToString());
                // title_sys shows the model and OS fields. Refresh then reads them from the
                // listener, and the wait ends once no dialog is open.
                phone.Click("title_sys");
                phone.Click("refresh_button");
                phone.WaitUntil(() => phone.OpenDialog == null);
                Assert.Equal("V570-57-T40 / V290-19-T40", phone.Find<EditText>("model").Text);
                Assert.Equal("3.12", phone.Find<EditText>("os").Text);

                // Back on title_com, saving with the other controller's nickname is refused with a
                // toast.
                phone.Click("title_com");
                phone.Type("plcinfo_nickname", other.NickName);
                phone.Click("save_button");
                Assert.Equal("PLC with the same Nickame or IP and Port and Network Id combination already exists", phone.LastToast);
                var nickname = NewName("press");
                phone.Type("plcinfo_nickname", nickname);
                // An oversized timeout is typed too. The assertion below expects it stored as 0,
                // together with the new nickname and hardware revision A1.
                phone.Type("plcinfo_timeout", "99999999999");
                phone.Click("save_button");
                phone.WaitIdle();

                var saved = Database.Connection.GetPlcModel("ID", plc.ID.ToString());
                Assert.Equal((nickname, "A1", 0), (saved.NickName, saved.HWRevision, saved.TimeOut));
                phone.LongPress("devicelist", phone.Row("devicelist", nickname));
                phone.PickMenuItem("Delete");
                Assert.Equal("Delete: Are you sure you want to delete this PLC?", phone.DialogText());
                phone.PressDialogButton("Yes");
                // The group held two controllers, so a list of one means the delete has finished.
                phone.WaitUntil(() => ((GroupActivity)phone.TopActivity).PlcList.Count == 1);
                Assert.Null(Database.Connection.GetPlcModel("ID", plc.ID.ToString()));
            }
        }

        /// <summary>
        /// How many handlers a view's event holds (a list's ItemClick, a view's Click).
        /// </summary>
        private static int Handlers<T>(View view, string name) => ((Delegate)typeof(T).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view)).GetInvocationList().Length;

        [Fact]
        public void EveryListKeepsOneTapHandlerThroughItsRebuilds()
        {
            using (var phone = _home.Registered())
            {
                var group = NewGroup();
                var plc = NewPlc(group, Screens.FreePort());
                // Marking it favorite puts it on Favorites as well, the third list whose handlers
                // are counted.
                plc.IsInFavorites = true;
                Database.Connection.SavePlcModel(plc);
                phone.Click("groupsButton");
                // Adding a group rebuilds the Groups list. Afterwards its ItemClick event must
                // still hold exactly one handler, as read by Handlers through reflection.
                phone.Click("imageView1");
                phone.Type("txtAddGroupName", NewName("Line"));
                phone.Click("bottomButtonRight");
                phone.WaitIdle();
                Assert.Equal(1, Handlers<AdapterView>(phone.Find<ListView>("groups_list_view"), "ItemClick"));

                phone.Choose("groups_list_view", phone.Row("groups_list_view", group.Name));
                phone.WaitIdle();
                // Row 0 is the group's only controller. Saving on its PlcInfo must leave the
                // device list with a single ItemClick handler.
                phone.Click(phone.InRow("devicelist", 0, Resource.Id.info));
                phone.Click("save_button");
                phone.WaitIdle();
                Assert.Equal(1, Handlers<AdapterView>(phone.Find<ListView>("devicelist"), "ItemClick"));

                phone.Back();
                phone.Back();
                phone.WaitIdle();
                var row = phone.Row("plcListView", plc.NickName);
                // Waiting for the red logo lets the reachability check finish before counting. The
                // row's info button must then hold one Click handler and still open PlcInfo.
                phone.WaitUntil(() => ((ImageView)phone.InRow("plcListView", row, Resource.Id.imageView1)).ImageResource == Resource.Drawable.RedLogo);
                Assert.Equal(1, Handlers<AdapterView>(phone.Find<ListView>("plcListView"), "ItemClick"));
                Assert.Equal(1, Handlers<View>(phone.InRow("plcListView", row, Resource.Id.infoButton), "Click"));
                phone.Click(phone.InRow("plcListView", row, Resource.Id.infoButton));
                phone.WaitIdle();
                Assert.IsType<PlcInfoActivity>(phone.TopActivity);
            }
        }

        [Fact]
        public void TheGroupScreenRunsOneReachabilityCheckAtATime()
        {
            // Stands for a controller that holds each probe open for a while, counting them.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the system choose a port, which is read back from LocalEndpoint when the
            // controller is made.
            listener.Start();
            // open counts connections still held, most its peak, and probes all arrivals. The
            // accept side changes them only under a lock on the listener.
            int open = 0, most = 0, probes = 0;
            // Accepts in a loop until listener.Stop makes the pending accept fail.
            Task.Run(async () =>
            {
                while (true)
                {
                    var client = await listener.AcceptTcpClientAsync();
                    lock (listener)
                    {
                        probes++;
                        // Example: a second probe arriving while the first is still held makes
                        // open 2, so most becomes 2 and the final assertion fails.
                        most = Math.Max(most, ++open);
                    }
                    // The 300 ms hold runs apart from the loop, so accepting the next connection
                    // is never delayed by it.
                    _ = Task.Delay(300).ContinueWith(t =>
                    {
                        lock (listener)
                        {
                            open--;
                        }
                        client.Dispose();
                    });
                }
            });
            using (var phone = _home.Registered())
            {
                var group = NewGroup();
                // The controller uses the listener's port, so every reachability check for this
                // group connects here.
                NewPlc(group, ((IPEndPoint)listener.LocalEndpoint).Port);
                OpenGroup(phone, group.Name);
                var screen = (GroupActivity)phone.TopActivity;
                // Two quick refreshes in one turn of the UI thread, until a check starts.
                phone.WaitUntil(() =>
                {
                    // Each pass calls CheckConnected twice back to back. The wait stops once more
                    // than one probe has arrived.
                    screen.CheckConnected();
                    screen.CheckConnected();
                    return probes > 1;
                });
                // Every held connection must close first, so most has reached its final value
                // before it is required to be 1.
                phone.WaitUntil(() => open == 0);
                Assert.Equal(1, most);
            }
            // Stopping also ends the accept loop started above.
            listener.Stop();
        }
    }
}
