/*
 * Shows an about page that is built in code rather than loaded from a file. The page holds the
 * installed package's version name, followed by the localized "InfoContext" text, wrapped in
 * minimal HTML with a mobile viewport. Back navigation works as on the help screen. Links followed
 * inside the WebView clear the static isDefaultPage flag through the nested InfoClient. The back
 * button then regenerates the page once, and a second press finishes the activity.
 */
using Android.App;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using Ninject;
using Evteria.IOC;
using Evteria.LanguageManager;
using Evteria.Models;

namespace Evteria
{
    [Activity(Label = "Remote Operator", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class InfoActivity : BaseActivity
    {
        public InfoActivity()
        {
            IOCContainer.InitIOCContainer(new EvteriaModule());
        }

        private static bool isDefaultPage;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.info);

            var webContent = FindViewById<WebView>(Resource.Id.webContent);
            // Flags of 0 request only the basic package info, which already includes VersionName.
            var info = PackageManager.GetPackageInfo(PackageName, 0);
            var html =
                $"<html><head><meta content='width=device-width, initial-scale=1' name='viewport'></head><body><div style='padding: 10px;'>{"Application Version: " + info.VersionName +  "<br /><br />" + Dictionary.GetString("InfoContext")}</div></body></html>";
            
            var mime = "text/html";
            var encoding = "utf-8";
            webContent.Settings.JavaScriptEnabled = true;
            isDefaultPage = true;
            // With the asset folder as base URL, relative links or images inside the localized
            // text resolve against the app's bundled assets.
            webContent.LoadDataWithBaseURL("file:///android_asset/", html, mime, encoding, null);
            webContent.SetWebViewClient(new InfoClient());

            var backButton = FindViewById<ImageView>(Resource.Id.headerBackButton);
            backButton.Click += delegate
            {
                if (!isDefaultPage)
                {
                    // Reloads the same html string captured by this closure, rather than stepping
                    // back through the WebView's history.
                    webContent.LoadDataWithBaseURL("file:///android_asset/", html, mime, encoding,
                        null);
                    isDefaultPage = true;
                }
                else
                {
                    Finish();
                }
            };
        }
        class InfoClient : WebViewClient
        {
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                // Static field shared with the outer activity, so the back button there sees that
                // navigation happened.
                isDefaultPage = false;
                view.LoadUrl(url);
                return true;
            }
        }
    }
}
