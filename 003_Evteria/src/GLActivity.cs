/*
 * Hosts a GLView between a bar of touch keys and a red footer that shows connection state, and
 * sends key taps to the view by numeric id. OnCreate builds the whole layout in code. The key
 * buttons come from the key range that PlsVersionToModelTypeConverter reports for
 * ConnectData.OPLCModel. The footer holds status labels and four icon buttons. Shared state lives
 * in ConnectData: the footer toggles write to it, and a one-second timer reads it to refresh the
 * status and elapsed-time labels. Leaving through back or GoBack clears the connection fields of
 * ConnectData before finishing, and any pause also finishes the activity.
 */
using System;
using System.IO;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using OpenTK.Platform.Android;
using Android.Media;
using Android.Util;
using Android.Database.Sqlite;

using Evteria.Views;
using Evteria.Models;
using Communication.Models;
using System.Timers;
using Communication.Tools;

namespace Evteria
{
    /// <summary>
    /// Listing orientation and screen-size changes here keeps the activity alive on rotation, so
    /// OnConfigurationChanged swaps the key bars and OnCreate does not rebuild everything.
    /// NoHistory drops the activity from the back stack once the user leaves it.
    /// </summary>
    [Activity(NoHistory = true,
        ConfigurationChanges = (Android.Content.PM.ConfigChanges.KeyboardHidden
        | Android.Content.PM.ConfigChanges.Orientation
        | Android.Content.PM.ConfigChanges.ScreenLayout
        | Android.Content.PM.ConfigChanges.ScreenSize),
        HardwareAccelerated = false)]
    public class GLActivity : Activity
    {
        /// <summary>
        /// The drawing surface; it receives key ids through OnTouchKey and follows the activity's
        /// orientation, pause and resume calls.
        /// </summary>
        private GLView view;

        /// <summary>
        /// Shows hh:mm:ss since ConnectData.StartConnection, rewritten on every timer tick.
        /// </summary>
        private TextView TimerText;
        /// <summary>
        /// Mirrors ConnectData.ConnectionStatus, refreshed on every timer tick.
        /// </summary>
        private TextView ConnectionStatus;
        /// <summary>
        /// Key bar for portrait: a horizontal strip above the view; when keys exist, only one of
        /// the two bars is visible.
        /// </summary>
        private HorizontalScrollView _scHorizontalTopLayout;
        /// <summary>
        /// Key bar for landscape: a vertical strip to the left of the view, inside the middle row.
        /// </summary>
        private ScrollView _scVerticalTopLayout;
        /// <summary>
        /// A System.Timers.Timer, whose Elapsed event runs off the UI thread; created in OnCreate
        /// and disposed in OnDestroy.
        /// </summary>
        private Timer Timer;

        private Button backButton;
        private Button refreshButton;
        private ToggleButton canPrnButton;
        private ToggleButton playButton;

        /// <summary>
        /// Number of F keys added in OnCreate; the ESC key is not counted. While it is zero, both
        /// key bars stay hidden through every rotation.
        /// </summary>
        private int buttons;

        /// <summary>
        /// Called in place of a restart because of ConfigurationChanges; shows the key bar that
        /// matches the new orientation, then lets the view adjust.
        /// </summary>
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            bool landscape = newConfig.Orientation == Android.Content.Res.Orientation.Landscape;

            // With no F keys, OnCreate hid both bars, and skipping this block keeps them hidden.
            if (buttons > 0)
            {
                _scHorizontalTopLayout.Visibility = (landscape) ? ViewStates.Gone : ViewStates.Visible;
                _scVerticalTopLayout.Visibility = (!landscape) ? ViewStates.Gone : ViewStates.Visible;
            }

            view.OnOrientationChanged();
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Keeps the screen on while the view is shown; the flag is cleared again in OnDestroy.
            Window.AddFlags(WindowManagerFlags.KeepScreenOn);
            // The hardware volume keys adjust the music stream while this activity is in front.
            VolumeControlStream = Android.Media.Stream.Music;

            view = new GLView(this);

            bool landscape = Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape;

            // Root column: the portrait key bar, then the row with the landscape key bar and the
            // view, then the footer.
            var layout = new LinearLayout(this);

            layout.Orientation = Android.Widget.Orientation.Vertical;
            
            var topLayout = new LinearLayout(this);

            topLayout.Orientation = Android.Widget.Orientation.Horizontal;
            topLayout.SetBackgroundColor(Color.Rgb(70, 70, 65));

            ///////////////////////////////////////////////////////////
            
            var topViewLayout = new LinearLayout(this);
            
            topViewLayout.Orientation = Android.Widget.Orientation.Horizontal;
            topViewLayout.SetBackgroundColor(Color.Rgb(70, 70, 65));

            // Right and bottom padding of 10 dp, converted to pixels for the current density (for
            // example 20 px at density 2.0).
            topViewLayout.SetPadding(0, 0, (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, this.Resources.DisplayMetrics),
                                           (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, this.Resources.DisplayMetrics));
            
            ///////////////////////////////////////////////////////////

            var verticalTopViewLayout = new LinearLayout(this);

            verticalTopViewLayout.Orientation = Android.Widget.Orientation.Vertical;
            verticalTopViewLayout.SetBackgroundColor(Color.Rgb(70, 70, 65));
            verticalTopViewLayout.SetPadding(0, 0, (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, this.Resources.DisplayMetrics),
                                                 (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, this.Resources.DisplayMetrics));

            ///////////////////////////////////////////////////////////
            
            var footLayout = new LinearLayout(this);
            
            footLayout.Orientation = Android.Widget.Orientation.Horizontal;
            footLayout.SetBackgroundColor(Color.Rgb(192, 0, 0));

            ///////////////////////////////////////////////////////////

            _scHorizontalTopLayout = new HorizontalScrollView(this);
            // Each key bar sits in its own scroll container, so a long row of keys can be
            // scrolled.
            _scHorizontalTopLayout.AddView(topViewLayout);
            _scHorizontalTopLayout.SetBackgroundColor(Color.Rgb(70, 70, 65));
            _scHorizontalTopLayout.Visibility = (landscape) ? ViewStates.Gone : ViewStates.Visible;
            
            _scVerticalTopLayout = new ScrollView(this);
            _scVerticalTopLayout.AddView(verticalTopViewLayout);
            _scVerticalTopLayout.SetBackgroundColor(Color.Rgb(70, 70, 65));
            _scVerticalTopLayout.Visibility = (!landscape) ? ViewStates.Gone : ViewStates.Visible;
            
            topLayout.AddView(_scVerticalTopLayout);
            topLayout.AddView(view);
            
            // -1 and -2 are MATCH_PARENT and WRAP_CONTENT; the weight of 1 on the middle row gives
            // it all the height left over by the key bar and the footer.
            layout.AddView(_scHorizontalTopLayout, new LinearLayout.LayoutParams(- 1, - 2));
            layout.AddView(topLayout, new LinearLayout.LayoutParams(- 1, - 2, 1.0f));
            layout.AddView(footLayout, new LinearLayout.LayoutParams(- 1, - 2));

            // Key buttons are 70 by 50 dp, converted to pixels.
            var touchKeyWidth = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 70, this.Resources.DisplayMetrics);
            var touchKeyHeight = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 50, this.Resources.DisplayMetrics);


            // Key ids for the connected model; null means no touch keys are created at all.
            var keys = new PlsVersionToModelTypeConverter().GetPlcModelType(ConnectData.OPLCModel);
            
            if (keys != null)
            {
                if (keys.MinKey != null && keys.MaxKey != null)
                {
                    // The values go through ToString and int.Parse, so each must print as an
                    // integer or the parse throws.
                    int maxKey = int.Parse(keys.MaxKey.Value.ToString());
                    int minKey = int.Parse(keys.MinKey.Value.ToString());

                    int keyRange = maxKey - minKey;

                    // Creates keyRange + 1 keys with consecutive ids from minKey to maxKey: minKey
                    // 10 and maxKey 13 give ids 10 to 13, labelled F1 to F4.
                    for(int index = 1; index <= (keyRange+1); index++)
                    {
                        // Two separate button views are made for each key because an Android view
                        // can have only one parent; both send the same id.
                        topViewLayout.AddView(CeateButtonView((minKey - 1) + index, "F" + index),
                                              new ViewGroup.LayoutParams(touchKeyWidth, touchKeyHeight));
                        verticalTopViewLayout.AddView(CeateButtonView((minKey - 1) + index, "F" + index),
                                                      new Android.Views.ViewGroup.LayoutParams(touchKeyWidth, touchKeyHeight));
                        ++buttons;
                    }
                }

                if (keys.EscKey != null)
                {
                    topViewLayout.AddView(CeateButtonView(int.Parse(keys.EscKey.Value.ToString()), "ESC"),
                                          new ViewGroup.LayoutParams(touchKeyWidth, touchKeyHeight));
                    verticalTopViewLayout.AddView(CeateButtonView(int.Parse(keys.EscKey.Value.ToString()), "ESC"),
                                                  new Android.Views.ViewGroup.LayoutParams(touchKeyWidth, touchKeyHeight));
                }
            }

            // Hides the bar that the orientation check above left visible, so no empty bar shows
            // when there are no F keys.
            if (buttons == 0)
            {
                if (landscape)
                    _scVerticalTopLayout.Visibility = ViewStates.Gone;
                else
                    _scHorizontalTopLayout.Visibility = ViewStates.Gone;
            }

            ///////////////////////////////////////////////////////////

            var topImageLayout = new LinearLayout(this);

            topImageLayout.Orientation = Android.Widget.Orientation.Horizontal;
            topImageLayout.SetGravity(GravityFlags.Center);

            // Initial status text; OnTimedEvent replaces it every second.
            ConnectionStatus = new TextView(this)
            {
                Text = ConnectData.ConnectionStatus,
                Gravity = GravityFlags.Center,
                Typeface = Typeface.DefaultBold
            };

            ConnectionStatus.SetTextColor(Color.White);
            ConnectionStatus.SetPadding(10, 10, 10, 10);

            var plcNickName = new TextView(this)
            {
                Text = ConnectData.PlcNickName,
                Gravity = GravityFlags.Center,
                Typeface = Typeface.DefaultBold
            };

            plcNickName.SetTextColor(Color.White);
            plcNickName.SetPadding(10, 10, 10, 10);

            TimerText = new TextView(this)
            {
                Text = "",
                Gravity = GravityFlags.Center,
                Typeface = Typeface.DefaultBold
            };

            TimerText.SetTextColor(Color.White);
            TimerText.SetPadding(10, 10, 10, 10);

            topImageLayout.AddView(ConnectionStatus);
            topImageLayout.AddView(plcNickName);
            topImageLayout.AddView(TimerText);

            var topImageLayouthsv = new HorizontalScrollView(this);

            topImageLayouthsv.AddView(topImageLayout);

            // The status labels scroll sideways and take whatever footer width the icon buttons
            // leave.
            footLayout.AddView(topImageLayouthsv, new LinearLayout.LayoutParams(-2, -1, 1.0f));

            ///////////////////////////////////////////////////////////

            var footImageLayout = new LinearLayout(this);

            footImageLayout.Orientation = Android.Widget.Orientation.Horizontal;

            footLayout.AddView(footImageLayout, new LinearLayout.LayoutParams(-2, -1));
            
            //////////
            backButton = new Button(this)
            {
                Text = "",
                Background = Resources.GetDrawable(Resource.Drawable.back)
            };

            // Same path as the hardware back key.
            backButton.Click += (sender, args) =>
            {
                GoBack();
            };

            //////////

            refreshButton = new Button(this)
            {
                Text = "",
                Background = Resources.GetDrawable(Resource.Drawable.refresh)
            };

            refreshButton.SetPadding(10, 10, 10, 10);

            refreshButton.Click += (sender, args) =>
            {
                try
                {
                    // No dialog is shown while the activity is finishing; any error while building
                    // it is only written to the console.
                    if (!IsFinishing)
                    {
                        var dialog = new Dialog(this);
                        dialog.SetTitle("Refresh ");
                        dialog.SetContentView(Resource.Layout.Refresh);

                        Button okDialog = dialog.FindViewById<Button>(Resource.Id.rbOk);

                        var np = dialog.FindViewById<NumberPicker>(Resource.Id.selHour);

                        // The refresh time can be chosen from 0 to 60 with wrap-around, starting
                        // at the current ConnectData.RefreshTime. BlockDescendants keeps the
                        // picker's text field from taking focus.
                        np.MaxValue = 60;
                        np.MinValue = 0;
                        np.Value = ConnectData.RefreshTime;
                        np.WrapSelectorWheel = true;
                        np.DescendantFocusability = DescendantFocusability.BlockDescendants;

                        okDialog.Click += (sender1, args1) =>
                        {
                            np.ClearFocus();
                            // The value is saved only when OK is pressed; closing the dialog any
                            // other way keeps the old refresh time.
                            ConnectData.RefreshTime = np.Value;
                            dialog.Dismiss();
                        };
                        dialog.Show();
                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine("Unable to open wind: " + ex.Message);
                }
            };

            //////////

            canPrnButton = new ToggleButton(this)
            {
                Text = "",
                TextOff = "",
                TextOn = "",
                Checked = ConnectData.ViewOnly,
                Background = (ConnectData.ViewOnly) ? Resources.GetDrawable(Resource.Drawable.canprint_checked)
                                                    : Resources.GetDrawable(Resource.Drawable.canprint)
            };

            // Writes the new state to ConnectData.ViewOnly and swaps the icon, so the picture
            // stays in step with the flag.
            canPrnButton.CheckedChange += delegate(object sender, CompoundButton.CheckedChangeEventArgs args)
            {
                ConnectData.ViewOnly = ((ToggleButton)sender).Checked;
                var d = (ConnectData.ViewOnly) ? Resources.GetDrawable(Resource.Drawable.canprint_checked)
                                               : Resources.GetDrawable(Resource.Drawable.canprint);

                ((ToggleButton)sender).SetBackgroundDrawable(d);
            };

            //////////

            playButton = new ToggleButton(this)
            {
                Text = "",
                TextOff = "",
                TextOn = "",
                Checked = ConnectData.RunPlayer,
                Background = (ConnectData.RunPlayer) ? Resources.GetDrawable(Resource.Drawable.pauseplayer)
                                                     : Resources.GetDrawable(Resource.Drawable.startplayer)
            };

            // Same pattern for ConnectData.RunPlayer: checked shows the pause icon, unchecked the
            // start icon.
            playButton.CheckedChange += delegate(object sender, CompoundButton.CheckedChangeEventArgs args)
            {
                ConnectData.RunPlayer = ((ToggleButton)sender).Checked;
                var d = (ConnectData.RunPlayer) ? Resources.GetDrawable(Resource.Drawable.pauseplayer)
                                                : Resources.GetDrawable(Resource.Drawable.startplayer);

                ((ToggleButton)sender).SetBackgroundDrawable(d);
            };

            // Icon buttons are 35 dp square. Each frame adds 5 px of padding per side, so its slot
            // is 35 dp plus 10 px: at density 2.0 that is 80 px, leaving 70 px for the button.
            var touchWidthHeight = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 35, this.Resources.DisplayMetrics);
            var margins = 10;
            footImageLayout.AddView(SetPaddingToButton(this.canPrnButton, touchWidthHeight, touchWidthHeight), new LinearLayout.LayoutParams(touchWidthHeight + margins, touchWidthHeight + margins));
            footImageLayout.AddView(SetPaddingToButton(this.refreshButton, touchWidthHeight, touchWidthHeight), new LinearLayout.LayoutParams(touchWidthHeight + margins, touchWidthHeight + margins));
            footImageLayout.AddView(SetPaddingToButton(this.playButton, touchWidthHeight, touchWidthHeight), new LinearLayout.LayoutParams(touchWidthHeight + margins, touchWidthHeight + margins));
            footImageLayout.AddView(SetPaddingToButton(this.backButton, touchWidthHeight, touchWidthHeight), new LinearLayout.LayoutParams(touchWidthHeight + margins, touchWidthHeight + margins));

            //////////
            if (Timer == null)
            {
                // Ticks every 1000 ms; OnTimedEvent moves its label updates onto the UI thread.
                Timer = new Timer();
                Timer.Interval = 1000;
                Timer.Elapsed += OnTimedEvent;
                Timer.Enabled = true;
            }

            SetContentView(layout);
        }

        /// <summary>
        /// Releases what OnCreate set up (the screen-on flag, the button backgrounds and the timer)
        /// before the base teardown runs.
        /// </summary>
        protected override void OnDestroy()
        {
            this.Window.ClearFlags(WindowManagerFlags.KeepScreenOn);

            CleanBitmapDrawable(backButton);
            CleanBitmapDrawable(refreshButton);
            CleanBitmapDrawable(canPrnButton);
            CleanBitmapDrawable(playButton);

            if (Timer != null)
            {
                // The timer is stopped and disposed so it no longer raises Elapsed for this
                // activity.
                Timer.Stop();
                Timer.Dispose();
                Timer = null;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Disposes a button's background when it is a BitmapDrawable and detaches it; other
        /// drawable types are left alone, and any exception is swallowed.
        /// </summary>
        private void CleanBitmapDrawable(Button pButton)
        {
            try
            {
                var bmpDrawable = pButton.Background as BitmapDrawable;
                
                if (bmpDrawable != null)
                {
                    var bmp = bmpDrawable.Bitmap;
                    bmpDrawable.Dispose();
                    pButton.SetBackgroundDrawable(null);
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Runs on a timer thread every second. Elapsed time is now minus StartConnection: a start
        /// at 09:58:00 read at 11:00:05 gives 01:02:05. The hh part holds only the hours within a
        /// day, so 25 hours display as 01:00:00.
        /// </summary>
        private void OnTimedEvent(object sender, ElapsedEventArgs e)
        {
            string timeStr = "";
            // With no start time, the timer label is set to empty text.
            if (ConnectData.StartConnection != null)
            {
                DateTime dtStop = DateTime.Now;
                TimeSpan ts = new TimeSpan(dtStop.Ticks - ((DateTime)ConnectData.StartConnection).Ticks);
                timeStr = ts.ToString(@"hh\:mm\:ss");
            }

            // Views may only be changed on the UI thread, so the text is posted there; timeStr is
            // computed first, on the timer thread.
            RunOnUiThread(() =>
            {
                this.ConnectionStatus.Text = ConnectData.ConnectionStatus;
                this.TimerText.Text = timeStr;
            });
        }

        /// <summary>
        /// Wraps a button in a FrameLayout with 5 px of padding on each side, spacing the footer
        /// icons apart; the caller makes the frame 10 px larger than the button.
        /// </summary>
        private View SetPaddingToButton(Button pButton, int pWidth, int pHeight)
        {
            FrameLayout frameLayout = new FrameLayout(this);
            frameLayout.SetPadding(5, 5, 5, 5);
            frameLayout.AddView(pButton, new LinearLayout.LayoutParams(pWidth, pHeight));
            return frameLayout;
        }

        /// <summary>
        /// Inflates ButtonLayout, sets its title text and wires its first child to send id to the
        /// view on click. The root of the layout must be a FrameLayout, or the cast fails.
        /// </summary>
        private View CeateButtonView(int id, string text)
        {
            View frameView = (FrameLayout)((LayoutInflater)ApplicationContext.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.ButtonLayout, null);
            var textView = frameView.FindViewById<TextView>(Resource.Id.title);
            textView.Text = text;

            ViewGroup group = (ViewGroup)frameView;
            var button = group.GetChildAt(0);
            button.Click += (sender, args) =>
            {
                // A tap is ignored if no view exists.
                if (view != null)
                    view.OnTouchKey(id);
            };

            return frameView;
        }

        /// <summary>
        /// Clears the connection fields in ConnectData, including StartConnection so the timer
        /// label goes blank, drops the Plc, Presenter and Ethernet references, then finishes.
        /// </summary>
        public void GoBack()
        {
            ConnectData.OPLCModel = "";
            ConnectData.PlcNickName = "";
            ConnectData.StartConnection = null;
            ConnectData.ConnectionStatus = "";

            try
            {
                var plc = ConnectData.Plc;
            }
            catch (Exception)
            {

            }
            /////////////

            ConnectData.Plc = null;
            ConnectData.Presenter = null;
            ConnectData.Ethernet = null;

            Finish();
        }

        /// <summary>
        /// Replaces the default back handling, so leaving by the back key always resets the
        /// connection state.
        /// </summary>
        public override void OnBackPressed()
        {
            GoBack();
        }


        /// <summary>
        /// Because it finishes on every pause, anything that sends the activity to the background
        /// ends it instead of keeping it alive.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            view.Pause();

            Finish();
        }

        protected override void OnResume()
        {
            base.OnResume();

            view.Resume();
        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            try
            {
                // Hides the first menu item if there is one; when the menu has no items, the
                // exception is only logged.
                menu.GetItem(0).SetVisible(false);
            }
            catch (Java.Lang.IndexOutOfBoundsException)
            {
                Android.Util.Log.Info("Menu", "No Menu Items");
            }
            return base.OnPrepareOptionsMenu(menu);
        }
    }
}
