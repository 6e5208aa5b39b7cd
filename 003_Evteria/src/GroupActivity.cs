/*
 * Lists the controllers of one group, taken from the groupId intent extra, and lets the user open,
 * inspect, add or delete them. UpdatePlcList reads the group from the database, binds a fresh
 * PlcListAdapter and starts CheckConnected, which probes each controller on a worker thread and
 * swaps its icon. Tapping a row or choosing Open calls BaseActivity.Connect. The info icon and the
 * Information item open PlcInfoActivity through a static model field, and OnActivityResult saves
 * or reloads afterwards. _isActivityRunning keeps a second connect or info screen from starting
 * until the first returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Communication.Data;
using Communication.Models;
using Microsoft.AppCenter.Crashes;
using Evteria.ComDriver;
using Evteria.IOC;
using Evteria.Models;

namespace Evteria
{
    [Activity(Label = "Remote Operator", ScreenOrientation = ScreenOrientation.Portrait)]
    public class GroupActivity : BaseActivity
    {
        private int groupId;
        public List<PlcListViewItem> PlcList;
        private PlcListAdapter _adapter;
        /// <summary>
        /// True while no reachability check is running.
        /// </summary>
        private bool _canCheckConnected;
        /// <summary>
        /// Set when a connect or info screen starts; cleared by OnActivityResult and when Connect's
        /// task completes.
        /// </summary>
        private bool _isActivityRunning;
        public GroupActivity()
        {
            _canCheckConnected = true;
            // A new EvteriaModule is installed in the IOC container each time a GroupActivity is
            // constructed.
            IOCContainer.InitIOCContainer(new EvteriaModule());
        }

        protected override void OnCreate(Bundle bundle)
        {
            // Only the first GroupActivity created in the process offers the share-file import.
            if (!_navigatedToStartup)
            {
                NavigatedToStartup();
            }

            base.OnCreate(bundle);
            SetContentView(Resource.Layout.group);
            var back = FindViewById<ImageView>(Resource.Id.back);
            back.SetImageResource(Resource.Drawable.backtouchablesmall);
            back.Click += (d, e) =>
            {
                Finish();
                OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
            };

            // Defaults to 0 when the extra is missing.
            groupId = Intent.GetIntExtra("groupId", 0);
            FindViewById<TextView>(Resource.Id.groupname).Text = Intent.GetStringExtra("groupName");

            var footer = FindViewById(Resource.Id.footer);

            UpdatePlcList();

            // Request code 0 is ActivityResult.AddPlc, so returning from the add screen rebuilds
            // the list.
            FindViewById<ImageView>(Resource.Id.add).Click += (d, e) =>
            {
                var intent = new Intent(this, typeof(AddPlcActivity));
                // A startup group deleted since it was chosen has no name to preselect.
                intent.PutExtra("group", Database.Connection.GetGroupModelById(groupId)?.Name);
                StartActivityForResult(intent, 0);
            };
            
            FindViewById<ImageView>(Resource.Id.refresh).Click += (d, e) =>
            {
                CheckConnected();
            };
            
            FindViewById<ImageView>(Resource.Id.close).Click += (d, e) =>
            {
                PromptQuit();
            };
            
            FindViewById<ImageView>(Resource.Id.expand).Click += (d, e) =>
            {
                // The toggle is stored in the static _footerVisible, which OnResume reapplies, so
                // it persists when this screen is reopened.
                footer.Visibility = footer.Visibility == ViewStates.Visible ? ViewStates.Gone : ViewStates.Visible;
                _footerVisible = footer.Visibility == ViewStates.Visible;
            };
            
            FindViewById<ImageView>(Resource.Id.settings).Click += (d, e) =>
            {
                // Request code 3 has no case in OnActivityResult, so returning from settings only
                // clears _isActivityRunning.
                StartActivityForResult(typeof(SettingsActivity), 3);
            };

            FindViewById<ImageView>(Resource.Id.info).Click += (d, e) =>
            {
                StartActivity(typeof(InfoActivity));
            };

            FindViewById<ImageView>(Resource.Id.help).Click += (d, e) =>
            {
                var intent = new Intent(this, typeof(HelpActivity));
                intent.PutExtra("section", "Main_Flow");
                StartActivity(intent);
            };
        }

        protected override void OnResume()
        {
            // Reapplied on every resume because another screen may have toggled the shared flag.
            FindViewById(Resource.Id.footer).Visibility = _footerVisible ? ViewStates.Visible : ViewStates.Gone;
            base.OnResume();
        }

        /// <summary>
        /// position is an index into PlcList, not a database ID. _isActivityRunning blocks a second
        /// screen from opening before the first returns.
        /// </summary>
        void plcItem_InfoClicked(object sender, int position)  //returns the connection list index clicked
        {
            if (_isActivityRunning)
                return;

            _isActivityRunning = true;
            // The model is passed through a static field, not the intent; OnActivityResult saves
            // that same object when the result is Ok.
            PlcInfoActivity.plcModel = PlcList[position].PlcModel;
            StartActivityForResult(typeof(PlcInfoActivity), ActivityResult.PlcInfo);
        }

        void plcItem_Click(object sender, AdapterView.ItemClickEventArgs e)
        {
            ConnectToPlc(e.Position);
        }

        protected override void Refresh()
        {
            UpdatePlcList();
        }

        private async void ConnectToPlc(int position)
        {
            if (_isActivityRunning)
                return;

            _isActivityRunning = true;
            ShowProgressDialog("Connecting...");
            // No error callback is given; Connect reports failures with its own dialogs. The flag
            // clears when Connect's task completes, which can be before the viewer opens or while
            // the cache question is still shown.
            await Connect(_adapter[position].PlcModel, null);

            _isActivityRunning = false;
        }

        private void RemovePlc(int position)
        {
            // Deletion runs on a worker thread behind a progress dialog, and the list is rebuilt
            // on the UI thread afterwards. The row at position is looked up only after
            // confirmation.
            new AlertDialog.Builder(this).SetPositiveButton("Yes", (sender, args) =>
            {
                ShowProgressDialog("Deleting PLC data. Please wait.");
                
                Task.Run(() =>
                {
                    Database.Connection.DeletePlcModel(_adapter[position].PlcModel.ID);

                    RunOnUiThread(() =>
                    {
                        DismissProgressDialog();
                        UpdatePlcList();
                    });
                });
            }).SetNegativeButton("No", (sender, args) =>
            {
            }).SetCancelable(true).SetMessage("Are you sure you want to delete this PLC?").SetTitle("Delete").Show();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Cleared for every request code, so any returned screen releases the guard.
            _isActivityRunning = false;
            switch (requestCode)
            {
                case ActivityResult.AddPlc:
                    UpdatePlcList();
                    break;
                case ActivityResult.PlcInfo:
                    // Only an Ok result writes the static model back to the database and rebuilds
                    // the list.
                    if (resultCode == Result.Ok)
                    {
                        _adapter.NotifyDataSetChanged();
                        Database.Connection.SavePlcModel(PlcInfoActivity.plcModel);
                        UpdatePlcList();
                    }
                    break;
            }
        }
       
        /// <summary>
        /// Rebuilds the list newest first, highest ID at the top, then starts a reachability check.
        /// plcItem_Click is removed before it is added, so the list keeps exactly one handler.
        /// </summary>
        private void UpdatePlcList()
        {
            PlcList = Database.Connection.GetPlcModelByGroupID(groupId).OrderByDescending(x => x.ID).Select(pX => new PlcListViewItem(pX)).ToList();
            
            // A new list and adapter replace the old ones on each rebuild; the context menu is
            // registered again on the same ListView.
            var lv = FindViewById<ListView>(Resource.Id.devicelist);
            lv.ItemClick -= plcItem_Click;
            lv.ItemClick += plcItem_Click;
            _adapter = new PlcListAdapter(this, PlcList, plcItem_InfoClicked);
            lv.Adapter = _adapter;
            RegisterForContextMenu(lv);

            // Ignored if a check is already running, so new rows are not probed until the next
            // check.
            CheckConnected();
        }
        
        public override void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
            // Item ids equal their index, 0 to 3, but OnContextItemSelected matches on title text,
            // so the titles must stay identical in both places.
            if (v.Id == Resource.Id.devicelist)
            {
                menu.SetHeaderTitle("Options");
                var menuItems = new[] { "Open", "Information", "Delete", "Cancel" };
                for (var i = 0; i < menuItems.Length; i++)
                {
                    menu.Add(0, i, i, menuItems[i]);
                }
            }
        }

        public override bool OnContextItemSelected(IMenuItem item)
        {
            // Position is the row index, matching adapter and PlcList order. Cancel matches no
            // branch and only closes the menu.
            var info = (AdapterView.AdapterContextMenuInfo)item.MenuInfo;
            var position = info.Position;

            if (item.TitleFormatted.ToString() == "Open")
            {
                ConnectToPlc(position);
            }
            else if (item.TitleFormatted.ToString() == "Information")
            {
                plcItem_InfoClicked(null, position);
            }
            else if (item.TitleFormatted.ToString() == "Delete")
            {
                RemovePlc(position);
            }

            return base.OnContextItemSelected(item);
        }

        /// <summary>
        /// Only one check runs at a time; calls made while one is running are ignored. The flag is
        /// set before the task starts, so two quick calls cannot both start.
        /// </summary>
        public void CheckConnected()
        {
            if (!_canCheckConnected)
                return;

            _canCheckConnected = false;
            Task.Run(() =>
            {
                // The first pass marks every row as connecting before any probe starts.
                foreach (var plcListViewItem in PlcList)
                {
                    RunOnUiThread(() =>
                    {
                        plcListViewItem.ImageResource = Resource.Drawable.connecting;
                        _adapter.NotifyDataSetChanged();
                    });
                }

                foreach (var plcListViewItem in PlcList)
                {
                    var isConnected = false;
                    try
                    {
                        // The probe runs one controller at a time on this worker thread. A
                        // throwing probe shows that entry as disconnected.
                        isConnected = Ethernet.CheckConnectionAndVersion(plcListViewItem.PlcModel.Ip, plcListViewItem.PlcModel.Port, plcListViewItem.PlcModel.Name, plcListViewItem.PlcModel.NetworkID) != null;
                    }
                    catch (Exception) { }

                    RunOnUiThread(() =>
                    {
                        // A non-null probe result counts as connected.
                        plcListViewItem.ImageResource = isConnected ? Resource.Drawable.connectedtouchablesmall : Resource.Drawable.disconnectedtouchablesmall;
                        _adapter.NotifyDataSetChanged();
                    });
                }

                // Reached even after failed probes, since their exceptions are caught inside the
                // loop.
                _canCheckConnected = true;
            });
        }

        private struct ActivityResult
        {
            public const int AddPlc = 0;
            public const int PlcInfo = 1;
        }

        /// <summary>
        /// Holds the list from UpdatePlcList itself, so a rebuilt list needs a new adapter.
        /// </summary>
        public class PlcListAdapter : BaseAdapter<PlcListViewItem>
        {
            private readonly List<PlcListViewItem> _items;
            private readonly Activity _context;
            private readonly EventHandler<int> _infoClickEventHandler;

            public PlcListAdapter(Activity context, List<PlcListViewItem> items, EventHandler<int> infoClickEventHandler)
            {
                this._context = context;
                this._items = items;
                this._infoClickEventHandler = infoClickEventHandler;
            }

            public override PlcListViewItem this[int position]
            {
                get { return _items[position]; }
            }

            public override long GetItemId(int position)
            {
                // The row id is its position, not the controller's database ID.
                return position;
            }

            public override int Count
            {
                get { return _items.Count; }
            }
            
            public void ChangeIcon(int position, int iconRes)
            {
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                var view = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.listitem, null);
                var plcImage = view.FindViewById<ImageView>(Resource.Id.icon);
                var plcName = view.FindViewById<TextView>(Resource.Id.name);
                var plcInfoClick = view.FindViewById<ImageView>(Resource.Id.info);
                plcImage.SetImageResource(_items[position].ImageResource);
                plcName.Text = _items[position].Name;
                // The tag is refreshed on every bind, but the click handler is attached only on
                // first inflation, so a recycled row gets no second handler and reports its
                // current position: a row inflated for position 0 and reused for 7 calls back with
                // 7.
                plcInfoClick.Tag = position;
                if (convertView == null)
                {
                    plcInfoClick.Click += (d, e) =>
                    {
                        _infoClickEventHandler(plcInfoClick, (int)plcInfoClick.Tag);
                    };
                }

                return view;
            }
        }
    }
}
