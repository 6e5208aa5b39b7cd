using System;
using System.IO;
using Android;
using Communication.Data;
using Communication.Models;
using Evteria.IOC;
using Evteria.Models;
using SQLite;
using Xunit;

namespace Evteria.Tests
{
    /// <summary>
    /// One phone home for the whole run: Database.Connection is opened once per process, in the
    /// documents folder of the phone that first touches it, so every phone here uses this home.
    /// </summary>
    public sealed class PhoneHome : IDisposable
    {
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "evteria-phone-" + Guid.NewGuid().ToString("N"));

        public Phone Boot() => new Phone(Folder, typeof(SplashActivity).Assembly);

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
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
        public void FirstStartRegistersAndTheNextStartAsksForThePassword()
        {
            using (var phone = _home.Boot())
            {
                phone.Launch();
                phone.WaitIdle();
                Assert.IsType<RegisterActivity>(phone.TopActivity);

                phone.Type("passwordText", "1234");
                phone.Type("confirmPasswordText", "1234");
                phone.Click("create");
                phone.WaitIdle();

                Assert.IsType<FavoritesActivity>(Assert.Single(phone.Activities));
            }

            using (var phone = _home.Boot())
            {
                phone.Launch();
                phone.WaitIdle();
                Assert.IsType<LoginActivity>(Assert.Single(phone.Activities));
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
