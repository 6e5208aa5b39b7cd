/*
 * Shows the bundled help page in a WebView, scrolled to the anchor passed in the "section" extra.
 * The header back button returns to that anchor before it closes the screen. The static
 * isDefaultPage flag is shared with the nested InfoClient, which clears it whenever a link is
 * followed inside the view. After following links, the first back press reloads the anchored page
 * and sets the flag again, and the next press finishes the activity.
 */
using Android.App;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using Ninject;
using Evteria.Models;
using Evteria.IOC;

namespace Evteria
{
    [Activity(Label = "Remote Operator", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class HelpActivity : BaseActivity
    {
        public HelpActivity()
        {
            IOCContainer.InitIOCContainer(new EvteriaModule());
        }

        /// <summary>
        /// Static so the nested client class can write it; every instance of this activity shares
        /// the one value.
        /// </summary>
        private static bool isDefaultPage;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.help);
            
            // Null when the caller sends no "section" extra, which leaves the fragment after "#"
            // empty.
            var anchor = Intent.GetStringExtra("section");
            var webContent = FindViewById<WebView>(Resource.Id.webContent);
            webContent.Settings.JavaScriptEnabled = true;
            isDefaultPage = true;
            webContent.LoadUrl("file:///android_asset/RO.htm#" + anchor);

            var client = new InfoClient();
            webContent.SetWebViewClient(client);

            var backButton = FindViewById<ImageView>(Resource.Id.headerBackButton);
            backButton.Click += delegate
            {
                if (!isDefaultPage)
                {
                    webContent.LoadUrl("file:///android_asset/RO.htm#" + anchor);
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
            /// <summary>
            /// Loads the URL in this same view and returns true, so every tapped link stays inside
            /// this WebView and marks the page as no longer the default one.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                isDefaultPage = false;
                view.LoadUrl(url);
                return true;
            }
        }
    }
}
