/*
 * Edits the user's preferences: startup page, sound, showing touches on screen, and language.
 * Changes are held in the controls and in the startupInfo struct, and are written to
 * UserPreferences only when Save is tapped. The startup page is chosen in SelectStartupActivity,
 * which is started for a result with the current page, id and name. OnActivityResult copies the
 * returned extras into startupInfo and the text field. The screen can also write the shared
 * settings to a file to send, and opens RegisterActivity from the reset button.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Communication.Models;
using Communication.Share;
using Android.Net;
using Ninject;
using Evteria.IOC;
using Evteria.Models;

namespace Evteria
{
    [Activity(Label = "Remote Operator", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SettingsActivity : BaseActivity
    {
        public SettingsActivity()
        {
            IOCContainer.InitIOCContainer(new EvteriaModule());
        }
        
        /// <summary>
        /// Request codes for StartActivityForResult; OnActivityResult checks the returned code
        /// against SetStartup.
        /// </summary>
        private struct ActivityResult
        {
            public const int SetStartup = 0;
        }

        /// <summary>
        /// Working copy of the startup choice, loaded from UserPreferences in OnCreate and replaced
        /// by the picker's result; only Save stores it. Its members are set directly on the field,
        /// so each change is kept.
        /// </summary>
        private StartupInfo startupInfo;
        private struct StartupInfo
        {
            public int id;
            public string page;
            public string name;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.settings);

            var headerHelpButton = FindViewById<ImageView>(Resource.Id.headerHelpButton);
            headerHelpButton.Click += delegate
            {
                var intent = new Intent(this, typeof(HelpActivity));
                intent.PutExtra("section", "Settings");
                StartActivity(intent);
            };
            startupInfo.page = UserPreferences.StartupPage;
            startupInfo.id = UserPreferences.StartupPageId;
            startupInfo.name = UserPreferences.StartupPageName;
            // The field shows only the display name; page and id travel in startupInfo.
            FindViewById<EditText>(Resource.Id.txtStartupPage).Text = startupInfo.name;
            FindViewById<CheckBox>(Resource.Id.chkSound).Checked = UserPreferences.Sound;
            FindViewById<CheckBox>(Resource.Id.chkShowTouchesOnScreen).Checked = UserPreferences.ShowTouch;

            var languageSpinner = FindViewById<Spinner>(Resource.Id.languageSpinner);
            var languageItems = LanguageManager.Dictionary.Languages;
            var languageAdapter = new ArrayAdapter<string>(this, Resource.Layout.languageSpinner, languageItems);
            languageAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            languageSpinner.Adapter = languageAdapter;

            // FindIndex returns -1 when the saved culture is not in Languages; that value is
            // passed to SetSelection as it is.
            languageSpinner.SetSelection(Array.FindIndex(languageItems, item => item == UserPreferences.Culture));

            FindViewById<EditText>(Resource.Id.txtStartupPage).Click += delegate
            {
                var statupSelectIntent = new Intent(this, typeof(SelectStartupActivity));
                // These three extras use the keys SelectStartupActivity reads and returns, so the
                // picker opens on the current choice.
                statupSelectIntent.PutExtra("startupPage", startupInfo.page);
                statupSelectIntent.PutExtra("startupPageId", startupInfo.id);
                statupSelectIntent.PutExtra("startupPageName", startupInfo.name);
                StartActivityForResult(statupSelectIntent, ActivityResult.SetStartup);
            };

            // Cancel button
            var cancelButton = FindViewById<Button>(Resource.Id.bottomButtonLeft);
            cancelButton.Click += delegate
            {
                Finish();
            };
            
            // Save Settings button
            var saveButton = FindViewById<Button>(Resource.Id.bottomButtonRight);
            saveButton.Click += delegate
            {
                // Saves the staged startup choice, which is either the value loaded on open or the
                // picker's last result.
                UserPreferences.StartupPage = startupInfo.page;
                UserPreferences.StartupPageId = startupInfo.id;
                UserPreferences.StartupPageName = startupInfo.name;
                UserPreferences.Sound = FindViewById<CheckBox>(Resource.Id.chkSound).Checked;
                UserPreferences.ShowTouch = FindViewById<CheckBox>(Resource.Id.chkShowTouchesOnScreen).Checked;
                // Stores the spinner's displayed string, the same strings compared with Culture
                // when the screen loads.
                UserPreferences.Culture = languageSpinner.SelectedItem.ToString();
                Finish();
            };

            var shareButton = FindViewById<Button>(Resource.Id.ShareSettings);
            shareButton.Click += delegate
            {
                // Serializes the current shared settings and writes them as "Share.Evteria" at the
                // root of external storage, replacing any earlier file of that name.
                var bLocalSettings = CommunicationUtils.Serialize(ShareToSerialize.GetCurrentShareToSerialize());
                var sPathName = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "Share.Evteria");
                System.IO.File.WriteAllBytes(sPathName, bLocalSettings);

                var sharingIntent = new Android.Content.Intent(Android.Content.Intent.ActionSend);
                Android.Net.Uri file = Android.Net.Uri.Parse("file://" + sPathName);
                sharingIntent.PutExtra(Intent.ExtraSubject, "Share subject");
                sharingIntent.PutExtra(Intent.ExtraText, "Share Body");
                sharingIntent.PutExtra(Android.Content.Intent.ExtraStream, file);
                // The message/rfc822 type offers email-style apps in the chooser, with the written
                // file attached as the stream extra and a fixed subject and body.
                sharingIntent.SetType("message/rfc822");
                StartActivity(Intent.CreateChooser(sharingIntent, "Share via"));
            };

            var resetButton = FindViewById<Button>(Resource.Id.btnReset);
            resetButton.Click += delegate {
                // Opens registration on top of this screen without saving or closing it.
                var registerIntent = new Intent(this, typeof(RegisterActivity));
                StartActivity(registerIntent);
            };
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Cancel or back in the picker gives a non-Ok result, which leaves startupInfo
            // unchanged.
            if (resultCode != Result.Ok)
            {
                return;
            }

            if (requestCode == ActivityResult.SetStartup)
            {
                // Falls back to 0 if the picker returned no id.
                startupInfo.id = data.GetIntExtra("startupPageId", 0);
                startupInfo.page = data.GetStringExtra("startupPage");
                startupInfo.name = data.GetStringExtra("startupPageName");
                FindViewById<EditText>(Resource.Id.txtStartupPage).Text = startupInfo.name;
            }
        }
    }
}
