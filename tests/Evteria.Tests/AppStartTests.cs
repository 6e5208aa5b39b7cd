using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Android;
using Android.App;
using Android.Views;
using Android.Widget;
using Communication.Data;
using Communication.Models;
using Evteria.IOC;
using Evteria.Models;
using PlcSimulator;
using SQLite;
using Xunit;

// A port where nothing listens (Screens.FreePort) stays free only while no other test starts a
// controller stand-in, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Evteria.Tests
{
    /// <summary>
    /// One phone home for the whole run: Database.Connection is opened once per process, in the
    /// documents folder of the phone that first touches it, so every phone here uses this home.
    /// </summary>
    public sealed class PhoneHome : IDisposable
    {
        public const string Password = "1234";

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "evteria-phone-" + Guid.NewGuid().ToString("N"));

        public Phone Boot() => new Phone(Folder, typeof(SplashActivity).Assembly);

        /// <summary>
        /// A phone whose app starts as on its first start: the preferences are gone, the database stays.
        /// </summary>
        public Phone BootAsNew()
        {
            var phone = Boot();
            File.Delete(Path.Combine(Folder, "shared_prefs", "MySharedPrefs.json"));
            return phone;
        }

        /// <summary>
        /// A phone on the Favorites screen, with the app's password just set to Password.
        /// </summary>
        public Phone Registered()
        {
            var phone = BootAsNew();
            phone.Launch();
            phone.WaitIdle();
            phone.Type("passwordText", Password);
            phone.Type("confirmPasswordText", Password);
            phone.Click("create");
            phone.WaitIdle();
            return phone;
        }

        /// <summary>
        /// Starts the app on a booted phone (with a file to open, or none) and logs in.
        /// </summary>
        public static void LogIn(Phone phone, string openFile = null)
        {
            phone.Launch(openFile);
            phone.WaitIdle();
            phone.Type("txtPassword", Password);
            phone.Click("ok_button_Login");
            phone.WaitIdle();
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// Small steps the screen tests share.
    /// </summary>
    public static class Screens
    {
        /// <summary>
        /// The position of the row of a list that shows this text.
        /// </summary>
        public static int Row(this Phone phone, string list, string text) => phone.Invoke(() =>
        {
            var view = phone.Find<ListView>(list);
            return Enumerable.Range(0, view.ChildCount).First(i => Shows(view.GetChildAt(i), text));
        });

        /// <summary>
        /// A view with this id in row N of a list (e.g. the row's info icon).
        /// </summary>
        public static View InRow(this Phone phone, string list, int row, int id) => phone.Invoke(() => phone.Find<ListView>(list).GetChildAt(row).FindViewById(id));

        /// <summary>
        /// Opens the footer of the screen in front with its toggle, unless it is open already.
        /// </summary>
        public static void ShowFooter(this Phone phone, string toggle)
        {
            if (phone.Invoke(() => phone.TopActivity.FindViewById(Resource.Id.footer).Visibility) != ViewStates.Visible)
            {
                phone.Click(toggle);
            }
        }

        public static string DialogText(this Phone phone) => phone.Invoke(() => phone.OpenDialog is AlertDialog d ? d.Title + ": " + d.Message : null);

        /// <summary>
        /// A controller stand-in that answers with a model and its versions.
        /// </summary>
        public static Simulator Controller()
        {
            var image = Path.GetTempFileName();
            File.WriteAllLines(image, new[] { "model V570-57-T40 / V290-19-T40", "hw A1", "os 3.12", "build 7", "boot 1.4", "binlib 2.1", "factoryboot 1.0", "buffer 1000" });
            return new Simulator(image, 0);
        }

        private static int _networkId;

        /// <summary>
        /// A network ID no other controller of the run has, so a port the system hands out again
        /// never makes a test's controller a duplicate of an earlier one.
        /// </summary>
        public static int NetworkId() => System.Threading.Interlocked.Increment(ref _networkId);

        /// <summary>
        /// A port on 127.0.0.1 where nothing listens.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static bool Shows(View view, string text) =>
            view is TextView t && t.Text == text || view is ViewGroup g && Enumerable.Range(0, g.ChildCount).Any(i => Shows(g.GetChildAt(i), text));
    }

    [CollectionDefinition("Phone")]
    public class PhoneCollection : ICollectionFixture<PhoneHome>
    {
    }

    [Collection("Phone")]
    public class AppStartTests
    {
        private readonly PhoneHome _home;

        public AppStartTests(PhoneHome home)
        {
            _home = home;
        }

        [Fact]
        public void FirstStartRegistersWithARecoveryQuestionAndTheNextStartLogsIn()
        {
            using (var phone = _home.BootAsNew())
            {
                phone.Launch();
                phone.WaitIdle();
                Assert.IsType<RegisterActivity>(phone.TopActivity);
                phone.Click("forgotText");
                phone.Choose("questionsList", 1);
                phone.Type("txtAnswer", "Haifa");
                phone.Click("bottomButtonRight");

                phone.Type("passwordText", "1234");
                phone.Type("confirmPasswordText", "1234");
                phone.Check("autoConnect", true);
                phone.Click("create");
                phone.WaitIdle();
                Assert.IsType<FavoritesActivity>(Assert.Single(phone.Activities));
            }

            using (var phone = _home.Boot())
            {
                phone.Launch();
                phone.WaitIdle();
                Assert.Equal("1234", phone.Find<EditText>("txtPassword").Text);
                phone.Click("txtOpen");
                Assert.Equal("In which city were you born?", phone.Find<TextView>("txtQuestionName").Text);
                phone.Type("txtAnswer", "HAIFA");
                phone.Click("bottomButtonRight");
                Assert.Equal("1234", phone.Find<EditText>("txtPassword").Text);
                phone.Back();

                phone.Click("ok_button_Login");
                phone.WaitIdle();
                Assert.IsType<FavoritesActivity>(Assert.Single(phone.Activities));
            }
        }

        [Fact]
        public void RegisterAsksForBothFieldsAndTheSamePassword()
        {
            using (var phone = _home.BootAsNew())
            {
                phone.Launch();
                phone.WaitIdle();
                phone.Type("passwordText", "1234");
                phone.Click("create");
                Assert.Equal("Please enter all details", phone.LastToast);
                phone.Type("confirmPasswordText", "12345");
                phone.Click("create");
                Assert.Equal("Passwords do not match", phone.LastToast);
                Assert.IsType<RegisterActivity>(phone.TopActivity);
            }
        }

        [Fact]
        public void LoginAndPasswordRecoveryRefuseMissingOrWrongInput()
        {
            using (var phone = _home.BootAsNew())
            {
                phone.Launch();
                phone.WaitIdle();
                phone.Click("forgotText");
                phone.Type("txtAnswer", "Rex");
                phone.Click("bottomButtonRight");
                phone.Type("passwordText", "1234");
                phone.Type("confirmPasswordText", "1234");
                phone.Click("create");
                phone.WaitIdle();
            }

            using (var phone = _home.Boot())
            {
                phone.Launch();
                phone.WaitIdle();
                Assert.Equal("", phone.Find<EditText>("txtPassword").Text);
                phone.Click("ok_button_Login");
                Assert.Equal("Please enter password", phone.LastToast);
                phone.Type("txtPassword", "4321");
                phone.Click("ok_button_Login");
                Assert.Equal("Wrong Password", phone.LastToast);

                phone.Click("txtOpen");
                phone.Click("bottomButtonRight");
                Assert.Equal("Please enter an answer", phone.LastToast);
                phone.Type("txtAnswer", "Tom");
                phone.Click("bottomButtonRight");
                Assert.Equal("Incorrct answer", phone.LastToast);
                Assert.Equal("", phone.Find<EditText>("txtPassword").Text);
            }
        }

        [Fact]
        public void TheDatabaseIsSeededInTheDocumentsFolderAndKeepsASavedGroup()
        {
            using (_home.Boot())
            {
                IOCContainer.InitIOCContainer(new EvteriaModule());
                Database.Connection.SaveGroupModel(new GroupModel { Name = "Line 1", Comment = "north" });

                var file = Path.Combine(_home.Folder, "files", "TodoSQLite.db3");
                using (var db = new SQLiteConnection(file, true))
                {
                    Assert.Contains(db.Table<GroupModel>(), g => g.Name == "Line 1" && g.Comment == "north");
                }
            }
        }
    }
}
