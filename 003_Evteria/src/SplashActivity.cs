/*
 * Launch activity that starts App Center analytics and crash reporting, keeps the path from a view
 * intent for later loading, and defaults the language. It then forwards to registration or login
 * and finishes itself straight away.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Evteria.IOC;
using Evteria.LanguageManager;

namespace Evteria
{
    [Activity(Label = "Remote Operator", MainLauncher = true, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SplashActivity : Android.App.Activity
    {
        public SplashActivity()
        {
            IOCContainer.InitIOCContainer(new Ninject.Modules.INinjectModule[] { new Evteria.Models.EvteriaModule() });
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            AppCenter.Start("APP_CENTER_APP_SECRET",
                  typeof(Analytics),
                  typeof(Crashes));

            SetContentView(Resource.Layout.activity_splash);
            if (Intent.Action == Intent.ActionView)
            {
                // A view intent's data path is kept in preferences; FavoritesActivity checks it to
                // skip the startup PLC connection.
                UserPreferences.SharePath = Intent.Data.Path;
                Toast.MakeText(ApplicationContext, "Please log in to load data from share", ToastLength.Long).Show();
            }

            if (UserPreferences.Culture == null)
            {
                // Defaults the language to English on first run; FavoritesActivity applies it on
                // resume.
                UserPreferences.Culture = "English";
            }

            string storePass = UserPreferences.Password;
            BaseActivity.isFinishing = false;
            // No stored password means no account exists yet, so registration opens; otherwise
            // login opens.
            var intent = new Intent(this, string.IsNullOrEmpty(storePass) ? typeof(RegisterActivity) : typeof(LoginActivity));
            // ClearTask together with NewTask starts the next screen in a fresh task and drops
            // this one and any earlier activities.
            intent.AddFlags(ActivityFlags.ClearTask);
            intent.AddFlags(ActivityFlags.NewTask);
            StartActivity(intent);
            Finish();
        }

        protected override void OnDestroy()
        {
            // Forces a garbage collection as the splash screen is torn down.
            GC.Collect();
            base.OnDestroy();
        }
    }
}
