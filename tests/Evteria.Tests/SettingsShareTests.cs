/*
 * Runs phone sessions from the PhoneHome fixture over settings, share files, help, info and
 * quitting. Several tests span more than one session: one session changes a setting or writes a
 * share file, and a fresh boot shows the effect. Import boots, logs in with a share file, accepts
 * loading it and waits out the progress dialog, so callers can check the result dialog and the
 * database directly. Share files come either from the Settings screen or from
 * CommunicationUtils.Serialize of a ShareToSerialize built in the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android;
using Android.Content;
using Android.Webkit;
using Android.Widget;
using Communication.Data;
using Communication.Models;
using Communication.Share;
using Xunit;

namespace Evteria.Tests
{
    /// <summary>
    /// Settings (the startup page), sharing groups and controllers through a share file, help,
    /// info and quitting.
    /// </summary>
    [Collection("Phone")]
    public class SettingsShareTests
    {
        private readonly PhoneHome _home;

        /// <summary>
        /// xUnit passes in the Phone collection's fixture, and tests in one collection never run at
        /// the same time.
        /// </summary>
        public SettingsShareTests(PhoneHome home)
        {
            _home = home;
        }

        /// <summary>
        /// Opens a share file with the app, logs in and answers yes to loading it.
        /// </summary>
        private Phone Import(string file)
        {
            var phone = _home.Boot();
            // Passing the file to LogIn is what makes the app offer to load it.
            PhoneHome.LogIn(phone, file);
            Assert.Equal("Load data: Would you like to load data from share file?", phone.DialogText());
            phone.PressDialogButton("Yes");
            // The wait ends when the open dialog is no longer a ProgressDialog, which leaves any
            // result dialog for the caller to read.
            phone.WaitUntil(() => !(phone.OpenDialog is Android.App.ProgressDialog));
            return phone;
        }

        [Fact]
        public void TheStartupPageChosenInSettingsIsWhereTheNextStartLands()
        {
            var group = new GroupModel { Name = "Start " + Guid.NewGuid().ToString("N").Substring(0, 6) };
            using (var phone = _home.Registered())
            {
                Database.Connection.SaveGroupModel(group);
                phone.ShowFooter("footerButton");
                phone.Click("settingsButton");
                phone.Click("txtStartupPage");
                // The first choice, Groups, is followed by a choice of this group's name from the
                // same list.
                phone.Choose("startupList", phone.Row("startupList", "Groups"));
                phone.Choose("startupList", phone.Row("startupList", group.Name));
                phone.Click("bottomButtonRight");
                // The chosen group's name must show in the startup page field before saving.
                Assert.Equal(group.Name, phone.Find<EditText>("txtStartupPage").Text);
                phone.Click("bottomButtonRight");
            }

            // A new boot must land on the chosen group's screen with Favorites beneath it, so two
            // Backs leave Favorites as the only activity.
            using (var phone = _home.Boot())
            {
                PhoneHome.LogIn(phone);
                Assert.IsType<GroupActivity>(phone.TopActivity);
                Assert.Equal(group.Name, phone.Find<TextView>("groupname").Text);
                phone.Back();
                phone.Back();
                phone.WaitIdle();
                Assert.IsType<FavoritesActivity>(Assert.Single(phone.Activities));
            }

            // With the startup group deleted, the next start must still offer an add button that
            // opens AddPlc. StartupPage is then set back to Favorites for later boots.
            Database.Connection.DeleteGroupModelExtra(group.ID);
            using (var phone = _home.Boot())
            {
                PhoneHome.LogIn(phone);
                phone.Click("add");
                phone.WaitIdle();
                Assert.IsType<AddPlcActivity>(phone.TopActivity);
                UserPreferences.StartupPage = "Favorites";
            }
        }

        [Fact]
        public void SharedGroupsAndControllersReplaceTheOnesOfThePhoneThatOpensTheFile()
        {
            var name = "Shared " + Guid.NewGuid().ToString("N").Substring(0, 6);
            string file;
            List<string> groups;
            using (var phone = _home.Registered())
            {
                var group = new GroupModel { Name = name };
                Database.Connection.SaveGroupModel(group);
                Database.Connection.AddPlcModel(new PlcModel { NickName = name, Name = "P", Ip = "127.0.0.1", Port = Screens.FreePort(), NetworkID = Screens.NetworkId(), GroupID = group.ID });
                // Group names are taken before sharing, so the test can later check that every one
                // of them came back.
                groups = Database.Connection.GetGroupModels().Select(g => g.Name).ToList();
                phone.ShowFooter("footerButton");
                phone.Click("settingsButton");
                phone.Click("ShareSettings");

                // The share goes to Share.Evteria in external storage and is sent as an
                // ACTION_SEND intent held in the sent intent's ExtraIntent extra.
                file = Path.Combine(phone.ExternalStorage, "Share.Evteria");
                phone.WaitUntil(() => phone.LastSentIntent != null);
                var send = (Intent)phone.LastSentIntent.Extras[Intent.ExtraIntent];
                Assert.Equal((Intent.ActionSend, "file://" + file), (send.Action, send.Extras[Intent.ExtraStream].ToString()));
                // After sharing, a stray group is added and the shared group deleted, so the
                // import must both restore and remove.
                Database.Connection.SaveGroupModel(new GroupModel { Name = "Stray" });
                Database.Connection.DeleteGroupModelExtra(group.ID);
            }

            using (var phone = Import(file))
            {
                Assert.Null(phone.DialogText());
                var names = Database.Connection.GetGroupModels().Select(g => g.Name).ToList();
                // Every group present at sharing must return, the stray group must be gone, and
                // the shared controller must exist exactly once.
                Assert.All(groups, g => Assert.Contains(g, names));
                Assert.DoesNotContain("Stray", names);
                Assert.Single(Database.Connection.GetPlcModels(), p => p.NickName == name);
            }
        }

        [Fact]
        public void ADamagedShareFileGivesTheErrorDialog()
        {
            var file = Path.Combine(_home.Folder, "damaged.Evteria");
            // These three bytes cannot load as a share package, so the import must end in the
            // error dialog.
            File.WriteAllBytes(file, new byte[] { 0x0a, 0xff, 0x01 });
            // A registered session is run once before Import, which only boots and logs in.
            _home.Registered().Dispose();
            using (var phone = Import(file))
            {
                Assert.Equal("Error: An error occured while trying to load data from share file.", phone.DialogText());
            }
        }

        [Fact]
        public void ASharePackageWithoutControllersOrWithClashingGroupIdsLoadsEachControllerOnce()
        {
            _home.Registered().Dispose();
            var file = Path.Combine(_home.Folder, "groups.Evteria");
            // One group and an empty controller list must load the group and leave no controllers.
            File.WriteAllBytes(file, CommunicationUtils.Serialize(new ShareToSerialize { GroupModels = new List<GroupModel> { new GroupModel { ID = 7, Name = "Only" } }, PlcModels = new List<PlcModel>() }));
            using (var phone = Import(file))
            {
                Assert.Null(phone.DialogText());
                Assert.Contains(Database.Connection.GetGroupModels(), g => g.Name == "Only");
                Assert.Empty(Database.Connection.GetPlcModels());
            }

            // The first group's new ID is the second group's old one.
            var next = Database.Connection.GetGroupModels().Max(g => g.ID) + 1;
            // Controllers name their group by its old ID, so the import must map each old ID to
            // its own group's new one. The sorted nicknames must then be exactly a and b.
            var share = new ShareToSerialize
            {
                GroupModels = new List<GroupModel> { new GroupModel { ID = next + 100, Name = "A" }, new GroupModel { ID = next, Name = "B" } },
                PlcModels = new List<PlcModel> { new PlcModel { NickName = "a", GroupID = next + 100 }, new PlcModel { NickName = "b", GroupID = next } }
            };
            File.WriteAllBytes(file, CommunicationUtils.Serialize(share));
            using (Import(file))
            {
                Assert.Equal(new[] { "a", "b" }, Database.Connection.GetPlcModels().Select(p => p.NickName).OrderBy(n => n));
            }
        }

        [Fact]
        public void HelpOpensTheSectionOfItsScreenAndInfoShowsTheVersionAndText()
        {
            using (var phone = _home.Registered())
            {
                phone.ShowFooter("footerButton");
                phone.Click("settingsButton");
                phone.Click("headerHelpButton");
                var help = phone.Find<WebView>("webContent");
                // Help opens the asset page at the anchor of the screen it was opened from.
                Assert.Equal("file:///android_asset/RO.htm#Settings", help.Url);
                Assert.StartsWith("Settings\n", help.Text);
                phone.Click("headerBackButton");
                phone.Back();
                phone.WaitIdle();

                // After returning, the info button must show the version line first, followed by
                // the app's text.
                phone.Click("infoButton");
                var info = phone.Find<WebView>("webContent").Text;
                Assert.StartsWith("Application Version: 1.0\n", info);
                Assert.Contains("Evteria keeps your controllers in groups", info);
            }
        }

        [Fact]
        public void QuitAsksFirstAndYesClosesEveryScreen()
        {
            using (var phone = _home.Registered())
            {
                // Back on the first screen asks before exiting, and No keeps the app. The quit
                // icon on Groups asks again, and Yes must leave no activity open.
                phone.Back();
                Assert.Equal("Exit: Do you want to exit?", phone.DialogText());
                phone.PressDialogButton("No");
                phone.Click("groupsButton");
                phone.Click("quitImageView");
                phone.PressDialogButton("Yes");
                phone.WaitIdle();
                Assert.Empty(phone.Activities);
            }
        }
    }
}
