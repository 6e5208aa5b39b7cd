/*
 * Compares a typed password with the one stored in UserPreferences and, on a match, opens
 * FavoritesActivity and closes itself. The forgot-password link appears only when a security
 * question is stored. The auto-password option fills the field in from preferences.
 */
using System;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Evteria.Models;
using Evteria.IOC;

namespace Evteria
{
    [Activity(Label = "Remote Operator", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class LoginActivity : BaseActivity
    {
        public LoginActivity()
        {
            IOCContainer.InitIOCContainer(new EvteriaModule());
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.Login);

            _promptBeforeQuit = true;

            var okButton = FindViewById<Button>(Resource.Id.ok_button_Login);

            okButton.Click += PerformLogin;

            var buttonCancel = FindViewById<Button>(Resource.Id.cancel_button_Login);

            buttonCancel.Click += (object sender, EventArgs e) =>
            {
                CloseActivity();
            };

            if (string.IsNullOrEmpty(UserPreferences.SecurityQuestion))
            {
                var forgotPass = FindViewById<TextView>(Resource.Id.txtOpen);
                forgotPass.Visibility = ViewStates.Gone;
            }
            else
            {
                FindViewById<TextView>(Resource.Id.txtOpen).PaintFlags |= Android.Graphics.PaintFlags.UnderlineText;

                var forgotPass = FindViewById<TextView>(Resource.Id.txtOpen);
                forgotPass.Click += (object sender, EventArgs e) =>
                {
                    StartActivity(typeof(ForgotPasswordActivity));
                };
            }

            // The field is filled only when the option is on and a password is stored.
            if ((UserPreferences.AutoPassword) && (!string.IsNullOrEmpty(UserPreferences.Password)))
            {
                var passwordText = FindViewById<EditText>(Resource.Id.txtPassword);
                passwordText.Text = UserPreferences.Password;
            }

            FindViewById<CheckBox>(Resource.Id.checkBoxAutoPassword_Login).Checked = UserPreferences.AutoPassword;
        }
        private void PerformLogin(object sender, EventArgs e)
        {
            string txtPassword = FindViewById<EditText>(Resource.Id.txtPassword).Text;
            // The checkbox state is saved before validation, so it is kept even when the password
            // is empty or wrong.
            UserPreferences.AutoPassword = FindViewById<CheckBox>(Resource.Id.checkBoxAutoPassword_Login).Checked;

            if (string.IsNullOrEmpty(txtPassword))
            {
                Toast.MakeText(Application.Context, "Please enter password", ToastLength.Long).Show();
                return;
            }

            // An exact, case-sensitive string match with the stored password is required.
            if (!txtPassword.Equals(UserPreferences.Password))
            {
                Toast.MakeText(Application.Context, "Wrong Password", ToastLength.Long).Show();
                return;
            }

            // Clears the startup flag so startup navigation can run again after this login.
            _navigatedToStartup = false;

            StartActivity(typeof(FavoritesActivity));
            // Finishing removes the login screen from the back stack.
            Finish();
        }
    }
}
