/*
 * Shows the favorite PLCs as a list with connection-status icons and acts as the hub for adding,
 * inspecting, opening and deleting controllers. OnCreate wires the toolbar buttons and, depending
 * on the stored startup page, may first connect to a startup PLC or open the groups screen.
 * UpdatePlcList reloads favorites from the database, binds a fresh adapter and starts
 * CheckConnected, which probes each listed controller in the background and recolors its icon.
 * _isActivityRunning turns away further taps while a child screen or connection is starting, and
 * OnPause and OnResume save and restore the scroll position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Communication.Data;
using Communication.Models;
using Evteria.ComDriver;
using Evteria.IOC;
using Evteria.LanguageManager;
using Evteria.Models;

namespace Evteria
{
    [Activity(Label = "Remote Operator", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class FavoritesActivity : BaseActivity
    {
        /// <summary>
        /// Request codes for StartActivityForResult that OnActivityResult switches on. The settings
        /// screen is started with 3, which has no case, so its return only clears
        /// _isActivityRunning.
        /// </summary>
        private struct ActivityResult
        {
            public const int AddPlc = 0;
            public const int PlcInfo = 1;
            public const int Groups = 2;
        }

        /// <summary>
        /// Binds PlcListViewItem entries to rows of listview_item_plc. It is given PlcList itself,
        /// so icon changes made on those items show once NotifyDataSetChanged is called.
        /// </summary>
        public class PlcListAdapter : BaseAdapter<PlcListViewItem>
        {
            readonly List<PlcListViewItem> _items;
            readonly Activity _context;
            readonly EventHandler _infoClickEventHandler;

            public PlcListAdapter(Activity context, List<PlcListViewItem> items,
                                  EventHandler infoClickEventHandler)
            {
                _context = context;
                _items = items;
                _infoClickEventHandler = infoClickEventHandler;
            }

            public override PlcListViewItem this[int position]
            {
                get
                {
                    return _items[position];
                }
            }

            public PlcListViewItem GetItemAt(int position)
            {
                return _items[position];
            }

            /// <summary>
            /// The row position doubles as its ID, so IDs shift whenever the list is rebuilt.
            /// </summary>
            public override long GetItemId(int position)
            {
                return position;
            }

            public override int Count
            {
                get
                {
                    return _items.Count;
                }
            }

            public void ChangeIcon(int position, int iconRes)
            {
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                // A recycled row is reused and only its contents are overwritten below.
                View view = convertView ??
                            _context.LayoutInflater.Inflate(Resource.Layout.listview_item_plc, null);

                ImageView imView = view.FindViewById<ImageView>(Resource.Id.imageView1);
                TextView textView = view.FindViewById<TextView>(Resource.Id.textView1);
                View infoButton = view.FindViewById<ImageView>(Resource.Id.infoButton);
                // The position is stored on the button so the one shared click handler can tell
                // which row was tapped.
                infoButton.Tag = position;
                imView.SetImageResource(_items[position].ImageResource);
                textView.Text = _items[position].Name;
                // Recycled views already hold the handler, so it is removed before it is added
                // and each button keeps exactly one.
                infoButton.Click -= _infoClickEventHandler;
                infoButton.Click += _infoClickEventHandler;
                return view;
            }
        }

        public FavoritesActivity()
        {
            // Connection checks start enabled, and the list may be loaded on the first OnResume.
            _canCheckConnected = true;
            _updateList = true;
            IOCContainer.InitIOCContainer(new Ninject.Modules.INinjectModule[] { new Evteria.Models.EvteriaModule() });
        }

        /// <summary>
        /// Rebuilt by UpdatePlcList; CheckConnected walks it from background tasks and looks items
        /// up in it by Id.
        /// </summary>
        public List<PlcListViewItem> PlcList;
        PlcListAdapter _adapter;
        /// <summary>
        /// Cleared while a round of probes is running, so Refresh taps and list reloads in that
        /// time start no second round.
        /// </summary>
        bool _canCheckConnected;
        /// <summary>
        /// Set while a child screen or connection is starting; it blocks further taps and skips the
        /// status check in UpdatePlcList.
        /// </summary>
        bool _isActivityRunning;
        bool _updateList;
        /// <summary>
        /// Counts the first two OnResume calls, and the second one forces a list reload.
        /// </summary>
        int _updateBecausePlcWasStartup;

        /// <summary>
        /// Scroll position saved in OnPause: listIndexSave holds the first visible row and
        /// listTopSave its pixel offset from the list's top padding.
        /// </summary>
        int? listTopSave;
        int? listIndexSave;

        protected override void OnCreate(Bundle bundle)
        {
            string startupPage = UserPreferences.StartupPage;
            int startupId = UserPreferences.StartupPageId;
            string startupName = UserPreferences.StartupPageName;
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_favorites);
            // Turns on the inherited quit prompt when this screen is the configured startup page.
            if (UserPreferences.StartupPage == "Favorites")
            {
                _promptBeforeQuit = true;
            }
            var footer = FindViewById(Resource.Id.footer);

            FindViewById<ImageView>(Resource.Id.addPlcButton)
                .Click += (d, e) => //Add PLC Button
            {
                var intent = new Intent(this, typeof(AddPlcActivity));
                StartActivityForResult(intent, ActivityResult.AddPlc);
            };

            FindViewById<ImageView>(Resource.Id.refreshButton)
                .Click += (d, e) => //Refresh Button
            {
                CheckConnected();
            };

            FindViewById<ImageView>(Resource.Id.quitButton)
                .Click += (d, e) => //Quit Button
            {
                PromptQuit();
            };

            FindViewById<ImageView>(Resource.Id.footerButton)
                .Click += (d, e) => //Footer Button
            {
                // Toggles the footer and records the state so OnResume can reapply it.
                footer.Visibility = footer.Visibility == ViewStates.Visible
                    ? ViewStates.Gone
                    : ViewStates.Visible;

                _footerVisible = footer.Visibility == ViewStates.Visible;
            };

            FindViewById<ImageView>(Resource.Id.groupsButton)
                .Click += (d, e) => //Groups Button
            {
                StartActivityForResult(typeof(GroupsActivity), ActivityResult.Groups);
                OverridePendingTransition(Resource.Animation.fadein, Resource.Animation.fadeout);
            };

            FindViewById<ImageView>(Resource.Id.settingsButton)
                .Click += (d, e) => //Settings Button
            {
                StartActivityForResult(typeof(SettingsActivity), 3);
            };

            FindViewById<ImageView>(Resource.Id.infoButton)
                .Click += (d, e) => //Info Button
            {
                StartActivity(typeof(InfoActivity));
            };

            FindViewById<ImageView>(Resource.Id.help_button)
                .Click += (d, e) => //Help Button
            {
                Intent intent = new Intent(this, typeof(HelpActivity));
                intent.PutExtra("section", "Main_Flow");
                StartActivity(intent);
            };

            // Startup navigation runs once, guarded by _navigatedToStartup; the Favorites startup
            // page skips it.
            if (startupPage != "Favorites" && !_navigatedToStartup)
            {
                if (startupPage == "Plc")
                {
                    // With a share path waiting, the startup PLC is not connected and the page
                    // continues as the normal list.
                    if (!string.IsNullOrEmpty(UserPreferences.SharePath))
                    {
                        NavigatedToStartup();
                    }
                    else
                    {
                        // The startup PLC is looked up by its stored ID and connected to, with
                        // UpdatePlcList passed along; the method returns early without building
                        // the list itself.
                        PlcModel startupPlc = Database.Connection.GetPlcModel("ID", startupId.ToString());
                        _isActivityRunning = true;
                        ShowProgressDialog("Connecting...");
                        Connect(startupPlc, UpdatePlcList);
                        _isActivityRunning = false;
                        _navigatedToStartup = true;
                        // Keeps the first OnResume from reloading; the startup counter forces the
                        // reload on the second.
                        _updateList = false;
                        return;
                    }
                }
                else
                {
                    // Any startup page other than Favorites or Plc opens the groups screen, and
                    // the list below is still built.
                    StartActivityForResult(typeof(GroupsActivity), ActivityResult.Groups);
                }
            }
            else
            {
                NavigatedToStartup();
            }
            UpdatePlcList();
        }

        protected override void Refresh()
        {
            UpdatePlcList();
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Cleared here and set again at the end of OnResume, so a plain pause and resume does
            // not reload; returns from child screens reload through OnActivityResult instead.
            _updateList = false;
            var listView = FindViewById<ListView>(Resource.Id.plcListView);
            listIndexSave = listView.FirstVisiblePosition;
            View v = listView.GetChildAt(0);
            // The first visible row's top relative to the padding: a row scrolled 30 px above the
            // padding gives -30, and an empty list gives 0.
            listTopSave = (v == null) ? 0 : v.Top - listView.PaddingTop;
        }

        protected override void OnResume()
        {
            FindViewById(Resource.Id.footer).Visibility = _footerVisible ? ViewStates.Visible : ViewStates.Gone;
            // Reapplies the language on every resume, so a change made in settings shows in the
            // title.
            Dictionary.ChangeLanguage(UserPreferences.Culture);
            FindViewById<TextView>(Resource.Id.pageTitle).Text = Dictionary.GetString("Favorites");

            if (_updateBecausePlcWasStartup < 2)
            {
                // First resume sees 0, no reload, counter becomes 1; the second sees 1, sets
                // _updateList, counter becomes 2; later resumes skip the block.
                if (_updateBecausePlcWasStartup++ == 1)//Update When get info from PLC
                {
                    _updateList = true;
                }
            }

            if (_updateList)
                UpdatePlcList();
            // Restores the position saved in OnPause after any reload, so it applies to the newly
            // bound adapter.
            if (listTopSave.HasValue && listIndexSave.HasValue)
                FindViewById<ListView>(Resource.Id.plcListView).SetSelectionFromTop(listIndexSave.Value, listTopSave.Value);

            _updateList = true;
            base.OnResume();

        }

        /// <summary>
        /// Hands the selected model to PlcInfoActivity through its static plcModel field;
        /// OnActivityResult saves that same field back on Result.Ok.
        /// </summary>
        private void plcItem_InfoClicked(int pos)
        {
            if (_isActivityRunning)
                return;
            _isActivityRunning = true;
            PlcInfoActivity.plcModel = PlcList[pos].PlcModel;
            StartActivityForResult(typeof(PlcInfoActivity), ActivityResult.PlcInfo);
        }

        private void plcItem_InfoClicked(object sender, EventArgs e)
        {
            // Only the row's info ImageView carries a position Tag, so any other sender is
            // ignored.
            if (!(sender is ImageView))
                return;
            plcItem_InfoClicked((int)((View)sender).Tag);
        }

        void plcItem_Click(object sender, AdapterView.ItemClickEventArgs e)
        {
            ConnectToPlc(e.Position);
        }

        /// <summary>
        /// Waits for Connect before clearing _isActivityRunning, so taps during the connection are
        /// turned away.
        /// </summary>
        private async void ConnectToPlc(int position)
        {
            if (_isActivityRunning)
                return;
            _isActivityRunning = true;
            ShowProgressDialog("Connecting...");
            await Connect(_adapter[position].PlcModel, null);
            _isActivityRunning = false;
        }

        private void RemovePlc(int position)
        {
            new AlertDialog.Builder(this)
                .SetPositiveButton("Yes", (sender, args) =>
                {
                    ShowProgressDialog("Deleting PLC data. Please wait.");
                    // Deletion runs off the UI thread, and the dialog dismissal and list reload
                    // are posted back to it because they touch views.
                    Task.Run(() =>
                    {
                        Database.Connection.DeletePlcModel(_adapter[position].PlcModel.ID);
                        RunOnUiThread(() =>
                        {
                            DismissProgressDialog();
                            UpdatePlcList();
                        });
                    });
                })
                .SetNegativeButton("No", (sender, args) =>
                {
                })
                .SetCancelable(true)
                .SetMessage("Are you sure you want to delete this PLC?")
                .SetTitle("Delete")
                .Show();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Any returning child screen clears the guard, whatever its request code.
            _isActivityRunning = false;
            switch (requestCode)
            {
                case ActivityResult.AddPlc:
                    if (resultCode == Result.Ok)
                    {
                        UpdatePlcList();
                    }
                    break;
                case ActivityResult.Groups:
                    UpdatePlcList();
                    break;
                case ActivityResult.PlcInfo:
                    if (resultCode == Result.Ok)
                    {
                        _adapter.NotifyDataSetChanged();
                        // Writes the model held in PlcInfoActivity's static field, the one set in
                        // plcItem_InfoClicked, to the database before the list is reloaded from
                        // it.
                        Database.Connection.SavePlcModel(PlcInfoActivity.plcModel);
                        UpdatePlcList();
                    }
                    break;
            }
        }

        private void UpdatePlcList()
        {
            // Newest first: the highest ID ends up at the top.
            PlcList =
                Database.Connection
                        .GetFavoritesPlcModels()
                        .OrderByDescending(x => x.ID)
                        .Select(pX => new PlcListViewItem(pX))
                        .ToList();
            var listView = FindViewById<ListView>(Resource.Id.plcListView);
            // Removed first so each rebuild leaves the ListView with exactly one click handler.
            listView.ItemClick -= plcItem_Click;
            listView.ItemClick += plcItem_Click;
            // A new adapter is bound on each reload, and CheckConnected notifies this one for its
            // icon changes.
            _adapter = new PlcListAdapter(this, PlcList, plcItem_InfoClicked);
            listView.Adapter = _adapter;
            RegisterForContextMenu(listView);
            // While a child screen or connection is starting, the status probe is skipped.
            if (!_isActivityRunning)
                CheckConnected();
        }

        public override void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
            if (v.Id == Resource.Id.plcListView)
            {
                menu.SetHeaderTitle("Options");
                // Item IDs and order are the array indexes. Selection is matched on the title
                // text, so "Cancel" needs no case and just falls through to the base call.
                string[] menuItems = new[] { "Open", "Information", "Delete", "Cancel" };
                for (int i = 0; i < menuItems.Length; i++)
                {
                    menu.Add(0, i, i, menuItems[i]);
                }
            }
        }

        public override bool OnContextItemSelected(IMenuItem item)
        {
            // The long-pressed row's position comes from the adapter's context menu info.
            int position = ((AdapterView.AdapterContextMenuInfo)item.MenuInfo).Position;
            switch (item.TitleFormatted.ToString())
            {
                case "Open":
                    ConnectToPlc(position);
                    break;
                case "Information":
                    plcItem_InfoClicked(position);
                    break;
                case "Delete":
                    RemovePlc(position);
                    break;
            }
            return base.OnContextItemSelected(item);
        }

        /// <summary>
        /// Colors each PLC's icon gray while pending, then green on a reply or red on no reply or
        /// an exception. PLCs are grouped by host and port; each group is probed one PLC at a time
        /// in its own task, and the groups run in parallel. For example, two PLCs on host A port P
        /// and one on host B give two tasks, the first making its two probes in a row.
        /// </summary>
        public void CheckConnected()
        {
            if (!_canCheckConnected)
                return;
            // Set back to true only after all probe tasks have finished.
            _canCheckConnected = false;
            foreach (PlcListViewItem plcListViewItem in PlcList)
            {
                // The gray icons are set on the UI thread before the probes start.
                RunOnUiThread(() =>
                {
                    plcListViewItem.ImageResource = Resource.Drawable.GrayLogo;
                    _adapter.NotifyDataSetChanged();
                });
            }
            Task.Run(() =>
            {
                Dictionary<string, List<PlcListViewItem>> groups =
                    new Dictionary<string, List<PlcListViewItem>>();
                foreach (PlcListViewItem plc in PlcList)
                {
                    // The key joins host and port with a colon, so PLCs that differ only in name
                    // or network ID share a group.
                    string key = plc.PlcModel.Ip + ":" + plc.PlcModel.Port;
                    if (groups.ContainsKey(key))
                    {
                        groups[key].Add(plc);
                    }
                    else
                    {
                        groups.Add(key, new List<PlcListViewItem> { plc });
                    }
                }

                var tasks = new List<Task>();

                foreach (List<PlcListViewItem> currentPLCs in groups.Values)
                {
                    tasks.Add(Task.Run(() =>
                    {
                        foreach (PlcListViewItem plc in currentPLCs)
                        {
                            // A probe that throws shows the controller as unreachable.
                            bool isConnected = false;
                            try
                            {
                                isConnected = Ethernet.CheckConnectionAndVersion(plc.PlcModel.Ip, plc.PlcModel.Port, plc.PlcModel.Name, plc.PlcModel.NetworkID) != null;
                            }
                            catch (Exception)
                            {
                            }
                            // The item is found again by Id in PlcList, so a list rebuilt in the
                            // meantime gets the result; a controller no longer listed has no row.
                            PlcList.Find(item => item.Id == plc.Id)?.ImageResource = (isConnected ? Resource.Drawable.GreenLogo : Resource.Drawable.RedLogo);
                            // Each finished probe refreshes the list on the UI thread, so the
                            // icons change one by one.
                            RunOnUiThread(() =>
                            {
                                _adapter.NotifyDataSetChanged();
                            });
                        }
                    }));
                }

                // The outer task blocks until every group is done before another round is allowed.
                Task.WaitAll(tasks.ToArray());
                _canCheckConnected = true;
            });
        }
    }
}
