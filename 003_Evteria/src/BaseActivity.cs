/*
 * Shared base for the app's screens: it keeps one progress dialog per screen, decides how back
 * closes each screen, and runs the controller connection that ends by opening GLActivity. Connect
 * disconnects any previous controller in the static ConnectData and builds a new channel, PLC and
 * presenter there. It then opens the viewer at once or first asks whether to fetch a cache, and
 * StartPlcViewer and ShowPlc finish the path. Each failure stage disconnects, clears
 * ConnectData.Plc and Presenter, and shows an error dialog. The static flags are shared by all
 * screens: isFinishing unwinds them after an exit confirmation, and _navigatedToStartup limits the
 * share-file prompt to once per process.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Communication.Models;
using Microsoft.AppCenter.Crashes;
using Evteria.ComDriver;
using Evteria.Models;
using Evteria.RemoteOperator;
using Xamarin.Forms;
using System.IO;

namespace Evteria
{
    public abstract class BaseActivity : Activity
    {
        /// <summary>
        /// Set to true by the Yes button of PromptQuit and checked in OnResume before
        /// base.OnResume, so each screen finishes as soon as it returns to the foreground. It is a
        /// separate thing from the Activity.IsFinishing property checked in Connect.
        /// </summary>
        public static bool isFinishing;

        /// <summary>
        /// Static, so the footer state chosen on one screen is reapplied by other screen instances
        /// in their OnResume.
        /// </summary>
        protected static bool _footerVisible;
        protected ProgressDialog _progressDialog;

        protected bool _promptBeforeQuit;
        protected static bool _navigatedToStartup;

        protected override void OnResume()
        {
            if (isFinishing)
            {
                Finish();
            }

            Window.SetSoftInputMode(SoftInput.StateHidden | SoftInput.AdjustPan);

            base.OnResume();
        }

        protected void ShowProgressDialog(string message)
        {
            // A dialog already on screen is closed first, so a second call replaces the message
            // instead of stacking dialogs.
            if (_progressDialog != null && _progressDialog.IsShowing)
            {
                DismissProgressDialog();
            }

            // Creation is posted to the UI thread so worker tasks can call this. The user cannot
            // cancel the dialog; it stays until DismissProgressDialog.
            RunOnUiThread(() =>
            {
                _progressDialog = new ProgressDialog(this, AlertDialog.ThemeDeviceDefaultDark);
                _progressDialog.SetMessage(message);
                _progressDialog.SetCancelable(false);
                _progressDialog.Show();
            });
        }

        /// <summary>
        /// When no dialog exists this only clears the field.
        /// </summary>
        protected void DismissProgressDialog()
        {
            if (_progressDialog != null)
            {
                _progressDialog.Dismiss();
            }
            _progressDialog = null;
        }

        public override void OnBackPressed()
        {
            CloseActivity();
        }

        protected void CloseActivity()
        {
            // Three cases: screens other than FavoritesActivity, GroupActivity and GroupsActivity
            // just finish; GroupActivity and GroupsActivity finish with a fade; FavoritesActivity
            // asks through PromptQuit.
            if (!(this is FavoritesActivity) && !(this is GroupActivity) && !(this is GroupsActivity))
            {
                Finish();
                return;
            }

            if (!(this is FavoritesActivity))
            {
                Finish();
                OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
                return;
            }

            PromptQuit();
        }

        protected void PromptQuit()
        {
            // Yes sets the static isFinishing and finishes this screen, so each screen beneath it
            // finishes in its OnResume; No or cancel changes nothing.
            RunOnUiThread(() =>
            {
                new AlertDialog.Builder(this).SetPositiveButton("Yes", (sender, args) =>
                {
                    isFinishing = true;
                    Finish();
                }).SetNegativeButton("No", (sender, args) =>
                {
                }).SetCancelable(true).SetMessage("Do you want to exit?").SetTitle("Exit").Show();
            });
        }

        public override void OnLowMemory()
        {
            System.GC.Collect();
        }

        protected async Task Connect(PlcModel plc, Action onError)
        {
            // Runs on a worker thread, with UI work posted through RunOnUiThread. The task
            // completes once the cache prompt is posted or StartPlcViewer, an async void method,
            // has been called, so it does not wait for the viewer to open.
            await Task.Run(() =>
            {
                // Only one connection is kept in ConnectData. Errors from disconnecting the old
                // one are ignored so they cannot block the new one.
                if (ConnectData.Plc != null)
                {
                    try
                    {
                        ConnectData.Plc.Disconnect();
                    }
                    catch (Exception)
                    {
                    }
                    ConnectData.Plc = null;
                }
                if (ConnectData.Plc == null)
                {
                    try
                    {
                        // Creat Channel and Plc.
                        Ethernet channel = PLCFactory.GetChannel(plc.Ip, plc.Port);
                        // The factory may return null; the fallback is a TCP channel with 3
                        // retries when plc.Retries is zero or less, and plc.TimeOut multiplied by
                        // 1000 (TimeOut 5 gives 5000, TimeOut 0 gives 3000).
                        if (channel == null)
                        {
                            channel = new Evteria.Models.EthernetDroid(plc.Ip, plc.Port, EthProtocol.TCP,
                                                                plc.Retries > 0 ? plc.Retries : 3,
                                                                plc.TimeOut > 0 ? plc.TimeOut * 1000 : 3000);
                        }
                        ConnectData.Ethernet = channel;
                        // A null controller is turned into an exception below so it takes the same
                        // failure path as a connect error.
                        ConnectData.Plc = PLCFactory.GetPLC(ConnectData.Ethernet, plc.NetworkID, plc.Name);
                        if (ConnectData.Plc != null)
                        {
                            ConnectData.Plc.PlcDBItem = plc;
                            // --- Presenter and Drawer
                            ConnectData.Presenter = PresenterFactory.getPresenter(ConnectData.Plc);
                            ConnectData.Presenter.Plc = ConnectData.Plc;

                            // The drawer renders the presenter's remote model on a 400 by 400
                            // surface in status mode with a white background.
                            ConnectData.Presenter.Drawer = new Drawer(ConnectData.Presenter.RemotePLC, new Size(400, 400), en_ViewMode.EnStatus);
                            ConnectData.Presenter.Drawer.SurfaceBackgroundColor = Color.FromRgb(255, 255, 255);
                            // Per-session values such as start time, status text and refresh time
                            // are reset so the new connection does not inherit them.
                            ConnectData.OPLCModel = ConnectData.Plc.Version.OPLCModel;
                            ConnectData.PlcNickName = plc.NickName;
                            ConnectData.ViewOnly = plc.ViewOnly;
                            ConnectData.StartConnection = DateTime.Now;
                            ConnectData.ConnectionStatus = "Loading...";
                            ConnectData.RunPlayer = true;
                            ConnectData.PlaySound = UserPreferences.Sound;
                            ConnectData.ShowTouch = UserPreferences.ShowTouch;
                            ConnectData.RefreshTime = 0;

                            DrawingUtils.CreateColorTable();
                            
                            // Without a matching cache file the user chooses: Yes fetches the
                            // cache before opening the viewer, No opens it without, and cancelling
                            // runs onError through DialogCancel. The Connecting dialog is
                            // dismissed first so it does not cover the question.
                            if (!ConnectData.Presenter.HasMatchingCacheFile())
                            {
                                try
                                {
                                    // If the screen is closing, no prompt is posted and nothing
                                    // further happens for this connection.
                                    if (!IsFinishing)
                                    {
                                        RunOnUiThread(() =>
                                        {
                                            DismissProgressDialog();
                                            new AlertDialog.Builder(this).SetPositiveButton("Yes", (sender, args) =>
                                            {
                                                ShowProgressDialog("Obtaining cache. \nThis may take a few minutes.");
                                                StartPlcViewer(true, onError);
                                            }).SetNegativeButton("No", (sender, args) =>
                                            {
                                                ShowProgressDialog("Connecting...");
                                                StartPlcViewer(false, onError);
                                            }).SetCancelable(true).SetOnCancelListener(new DialogCancel(this, this, onError)).SetMessage("Would you like to get cache from the plc? \nPlease note this may take few minutes. \nIt is recommended to use a Wi-Fi connection for this action.").SetTitle("Cache").Show();
                                        });
                                    }
                                }
                                catch (Exception e)
                                {
                                    Console.WriteLine("Unable to open wind: " + e.Message);
                                    DismissProgressDialog();
                                }
                            }
                            else
                            {
                                StartPlcViewer(false, onError);
                            }
                        }
                        else
                        {
                            throw new Exception("Can't get plc");
                        }
                    }
                    catch (Exception)
                    {
                        // onError runs first; then the dialog is closed, the half-built connection
                        // is torn down ignoring disconnect errors, and the error dialog is shown
                        // unless the screen is closing.
                        if (onError != null)
                        {
                            RunOnUiThread(onError);
                        }
                        DismissProgressDialog();
                        try
                        {
                            if (ConnectData.Plc != null)
                            {
                                ConnectData.Plc.Disconnect();
                                ConnectData.Plc = null;
                                ConnectData.Presenter = null;
                            }
                        }
                        catch (Exception)
                        {
                        }
                        
                        try
                        {
                            if (!IsFinishing)
                            {
                                RunOnUiThread(() =>
                                {
                                    new AlertDialog.Builder(this).SetPositiveButton("Ok", (sender, args) =>
                                    {
                                    }).SetMessage("Connection to PLC failed.").SetTitle("Connection Error").Show();
                                });
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Unable to open wind: " + ex.Message);
                        }
                    }
                }
            });
        }

        private void GetCache()
        {
            // Errors while fetching the cache are ignored, so the viewer still opens without it.
            if (ConnectData.Plc != null)
            {
                try
                {
                    ConnectData.Presenter.CreateCacheFileFromPLC();
                }
                catch (Exception)
                {
                }
            }
        }

        private async void StartPlcViewer(bool pGetCach, Action onError)
        {
            await Task.Run(() =>
            {
                try
                {
                    // The inner handler covers failures of GetCache or ShowPlc: it disconnects,
                    // clears ConnectData and shows an error. Only the outer handler reports to App
                    // Center Crashes and runs onError.
                    try
                    {
                        if (pGetCach)
                        {
                            GetCache();
                        }
                        ShowPlc();
                    }
                    catch (Exception)
                    {
                        try
                        {
                            if (ConnectData.Plc != null)
                            {
                                ConnectData.Plc.Disconnect();
                                ConnectData.Plc = null;
                                ConnectData.Presenter = null;
                            }
                        }
                        catch (Exception)
                        {
                        }

                        if (!IsFinishing)
                        {
                            RunOnUiThread(() =>
                            {
                                new AlertDialog.Builder(this).SetPositiveButton("Ok", (sender, args) =>
                                {
                                }).SetMessage("Connection to PLC Failed.").SetTitle("Connection Error").Show();
                            });
                        }
                    }
                }
                catch (Exception e)
                {
                    Crashes.TrackError(e);
                    if (onError != null)
                    {
                        RunOnUiThread(onError);
                    }
                    try
                    {
                        if (ConnectData.Plc != null)
                        {
                            ConnectData.Plc.Disconnect();
                            ConnectData.Plc = null;
                            ConnectData.Presenter = null;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            });
            // Runs after the worker task, whether the viewer opened or not.
            DismissProgressDialog();
        }

        private void ShowPlc()
        {
            // A failure may have cleared the connection meanwhile; then no viewer opens. The
            // intent carries no extras, so ConnectData is the only state left for the viewer.
            if (ConnectData.Plc == null)
            {
                return;
            }
            Intent intent = new Intent(this, typeof(GLActivity));
            StartActivity(intent);
        }

        protected void NavigatedToStartup()
        {
            // Set before prompting, so even a declined prompt is not shown again by later screens
            // in this process.
            _navigatedToStartup = true;
            PromptLoadDataFromShare();
        }

        protected void PromptLoadDataFromShare()
        {
            if (string.IsNullOrEmpty(UserPreferences.SharePath))
                return;

            new AlertDialog.Builder(this).SetPositiveButton("Yes", (sender, args) =>
            {
                ShowProgressDialog("Loading data from share file, please wait.");
                LoadDataFromShare();
            }).SetNegativeButton("No", (sender, args) =>
            {
                // No clears the stored path so the import is not offered again; cancelling leaves
                // the path stored.
                UserPreferences.SharePath = "";
            }).SetCancelable(true).SetMessage("Would you like to load data from share file?").SetTitle("Load data").Show();
        }

        private async void LoadDataFromShare()
        {
            await Task.Run(() =>
            {
                // Any failure reading, deserializing or storing the share file sets error and is
                // reported to App Center Crashes instead of ending the method.
                bool error = false;

                try
                {
                    var shareRoot = CommunicationUtils.Deserialize<Communication.Share.ShareToSerialize>(File.ReadAllBytes(UserPreferences.SharePath));
                    shareRoot.SetCurrentShareToDB();
                }
                catch (Exception e)
                {
                    error = true;
                    Crashes.TrackError(e);
                }

                // Vacuum and clearing the path happen whether or not the import succeeded.
                Communication.Data.Database.Connection.Vacuum();
                UserPreferences.SharePath = "";

                RunOnUiThread(() =>
                {
                    DismissProgressDialog();

                    if (error)
                    {
                        new AlertDialog.Builder(this).SetPositiveButton("Ok", (sender, args) =>
                        {
                        }).SetMessage("An error occured while trying to load data from share file.").SetTitle("Error").Show();
                    }

                    // The subclass reloads its data from the database, even after a failed import.
                    Refresh();
                });
            });
        }

        /// <summary>
        /// No-op hook called after a share import; GroupActivity overrides it to rebuild its list.
        /// </summary>
        protected virtual void Refresh()
        {
        }

        /// <summary>
        /// Derives from Java.Lang.Object so it can be handed to the Android dialog builder as a
        /// Java listener.
        /// </summary>
        public class DialogCancel : Java.Lang.Object, global::Android.Content.IDialogInterfaceOnCancelListener
        {
            private Context _context;
            private readonly Activity _activity;
            private Action _action;

            public DialogCancel(Context context, Activity activity, Action action)
            {
                this._context = context;
                this._activity = activity;
                this._action = action;
            }

            public void OnCancel(IDialogInterface dialog)
            {
                // Runs the stored action, the onError given to Connect, on the activity's UI
                // thread.
                _activity.RunOnUiThread(_action);
            }
        }
    }
}
