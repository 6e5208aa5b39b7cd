/*
 * Shows a registration screen where the user enters a password twice; a matching, non-empty pair
 * is saved to user preferences with the auto-connect choice before the app moves on to favorites.
 * Other controls open the security-question screen or close this one.
 */
using System;
using Android.App;
using Android.Content;
using Android.Widget;
using Android.OS;
using Android.Text;
using Android.Views;
using Evteria.IOC;
using Evteria.Models;
using Android.Graphics;
using Android.Text.Method;
using Android.Content.PM;
using Android.Preferences;

namespace Evteria
{
    [Activity(Label = "Remote Operator", ScreenOrientation = ScreenOrientation.Portrait)]
    public class RegisterActivity : BaseActivity
    {
        public RegisterActivity() {
            // Runs on each construction of this activity, so the container is initialised with
            // this module before OnCreate executes.
            IOCContainer.InitIOCContainer(new EvteriaModule());
        }


        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Set our view from the "Register" layout resource
            SetContentView(Resource.Layout.Register);

            _promptBeforeQuit = true;

            TextView forgot = FindViewById<TextView>(Resource.Id.forgotText);
            // OR-ing adds underlining while keeping any paint flags already set on the view.
            forgot.PaintFlags |= PaintFlags.UnderlineText;
            forgot.Click += (d, e) => { StartActivity(typeof(SecurityQuestionActivity)); };

            // Get our button from the layout resource,
            // and attach an event to it
            Button createButton = FindViewById<Button>(Resource.Id.create);
            createButton.Click += RegisterPassword;

            Button cancelButton = FindViewById<Button>(Resource.Id.cancel);
            cancelButton.Click += (d, e) => { CloseActivity(); };
        }

		private void RegisterPassword(object sender, EventArgs e)
        {
            string passwordString = FindViewById<EditText>(Resource.Id.passwordText).Text;
            string checkString = FindViewById<EditText>(Resource.Id.confirmPasswordText).Text;

            // Either field empty stops registration with a toast, so no blank password is stored.
            if (String.IsNullOrEmpty(passwordString) || String.IsNullOrEmpty(checkString))
            {
                Toast.MakeText(Application.Context, "Please enter all details", ToastLength.Long).Show();
                return;
            }

            // string.Equals is an ordinal, case-sensitive comparison, so "Secret" and "secret" are
            // rejected as a mismatch.
            if (!passwordString.Equals(checkString))
            {
                Toast.MakeText(Application.Context, "Passwords do not match", ToastLength.Long).Show();
                return;
            }

            UserPreferences.Password = passwordString;
            UserPreferences.AutoPassword = FindViewById<CheckBox>(Resource.Id.autoConnect).Checked;

			BaseActivity._navigatedToStartup = false;

			StartActivity(typeof(FavoritesActivity));
			// Finishing removes this screen from the back stack, so Back from favorites does not
			// return here.
			Finish();
        }
    }
}
