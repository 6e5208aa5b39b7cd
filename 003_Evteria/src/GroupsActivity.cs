/*
 * Lists the stored groups and lets the user open one in GroupActivity, delete one through a
 * context menu, or add one through AddGroupActivity. The list is rebuilt from
 * Connection.GetGroupModels on creation, on Refresh and after adding or deleting, each time with a
 * new adapter. On creation the activity may first jump to a saved startup group, as directed by
 * UserPreferences. Footer buttons go back by finishing, or open settings, info, help or the quit
 * prompt.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Communication.Models;
using static Communication.Data.Database;
using Evteria.IOC;
using Evteria.Models;

namespace Evteria
{
    [Activity(Label = "Remote Operator", ScreenOrientation = ScreenOrientation.Portrait)]
    public class GroupsActivity : BaseActivity
    {
        public List<GroupModel> GroupList;
        private GroupListAdapter _adapter;
        private bool _isActivityRunning;

        /// <summary>
        /// Sets up the IOC container in the constructor, before any lifecycle callback runs.
        /// </summary>
        public GroupsActivity()
        {
            IOCContainer.InitIOCContainer(new EvteriaModule());
        }

        protected override void OnCreate(Bundle bundle)
        {
            string startPage = UserPreferences.StartupPage;
            int pageId = UserPreferences.StartupPageId;
            string pageName = UserPreferences.StartupPageName;

            // Startup redirect, only when the saved start page is not Favorites and the redirect
            // has not yet happened. A start page of Group opens GroupActivity with the saved id
            // and name, and any other page opens nothing here. Otherwise NavigatedToStartup is
            // called.
            if ((startPage != "Favorites") && (!_navigatedToStartup))
            {
                if (startPage == "Group")
                {
                    var intent = new Intent(this, typeof(GroupActivity));
                    intent.PutExtra("groupId", pageId);
                    intent.PutExtra("groupName", pageName);

                    StartActivityForResult(intent, ActivityResult.GroupInfo);
                }
            }
            else
                NavigatedToStartup();

            base.OnCreate(bundle);
            SetContentView(Resource.Layout.Groups);

            // Quit prompting is enabled only when this list is the configured start page.
            if (UserPreferences.StartupPage == "Groups")
                _promptBeforeQuit = true;

            var footer = FindViewById(Resource.Id.footer);

            UpdateGroupList();

            var addGroupImageView = FindViewById<ImageView>(Resource.Id.imageView1);
            addGroupImageView.Click += (d, e) =>
            {
                var intent = new Intent(this, typeof(AddGroupActivity));

                StartActivityForResult(intent, ActivityResult.AddGroup);
            };

            ///////////

            var tab1ImageView = FindViewById<ImageView>(Resource.Id.tab1ImageView);

            tab1ImageView.Click += (d, e) =>
            {
                this.Finish();
                this.OverridePendingTransition(Resource.Animation.slide_from_left_in, Resource.Animation.slide_to_right_out);
            };

            ///////////

            var quitImageView = FindViewById<ImageView>(Resource.Id.quitImageView);

            quitImageView.Click += (d, e) =>
            {
                PromptQuit();
            };

            ///////////

            var tabViewButton = FindViewById<ImageView>(Resource.Id.tabViewButton);

            tabViewButton.Click += (d, e) =>
            {
                // Toggles the footer and remembers the choice, so OnResume can restore it.
                footer.Visibility = (footer.Visibility == ViewStates.Visible) ? ViewStates.Gone : ViewStates.Visible;
                _footerVisible = (footer.Visibility == ViewStates.Visible);
            };
            ///////////

            var settingsImageView = FindViewById<ImageView>(Resource.Id.settings_from_get_data);

            settingsImageView.Click += (d, e) =>
            {
                // Request code 3 is not one of the ActivityResult codes, so on return
                // OnActivityResult only clears _isActivityRunning.
                StartActivityForResult(typeof(SettingsActivity), 3);
            };

            ///////////

            var infoImageView = FindViewById<ImageView>(Resource.Id.infoImageView);

            infoImageView.Click += (d, e) =>
            {
                StartActivity(typeof(InfoActivity));
            };

            ///////////

            var settingsHelpImageView = FindViewById<ImageView>(Resource.Id.settingsHelpImageView);

            settingsHelpImageView.Click += (d, e) =>
            {
                var intent = new Intent(this, typeof(HelpActivity));
                intent.PutExtra("section", "Add_Group");
                this.StartActivity(intent);
            };
        }

        protected override void Refresh()
        {
            UpdateGroupList();
        }

        protected override void OnResume()
        {
            var footer = FindViewById(Resource.Id.footer);
            // Reapplies the saved footer visibility each time the activity comes back.
            footer.Visibility = (_footerVisible) ? ViewStates.Visible : ViewStates.Gone;

            base.OnResume();
        }

        private void groupItem_click(object sender, AdapterView.ItemClickEventArgs e)
        {
            OpenGroup(e.Position);
        }

        /// <summary>
        /// Opens the group at a list position. _isActivityRunning blocks a second open until
        /// OnActivityResult clears it, so rapid taps start only one GroupActivity.
        /// </summary>
        private void OpenGroup(int position)
        {
            if(_isActivityRunning)
            {
                return;
            }

            _isActivityRunning = true;
            var intent = new Intent(this, typeof(GroupActivity));
            intent.PutExtra("groupId", _adapter[position].ID);
            intent.PutExtra("groupName", _adapter[position].Name);

            StartActivityForResult(intent, ActivityResult.GroupInfo);
            OverridePendingTransition(Resource.Animation.slide_from_right_in, Resource.Animation.slide_to_left_out);
        }

        /// <summary>
        /// Asks for confirmation, then deletes the group's data on a worker task while a progress
        /// dialog shows. Dismissing the dialog and reloading the list go back to the UI thread. The
        /// group is looked up in _adapter by position when the task runs, and No does nothing.
        /// </summary>
        private void RemoveGroup(int position)
        {
            new AlertDialog.Builder(this).SetPositiveButton("Yes", (sender, args) =>
                {
                    ShowProgressDialog("Deleting group data. Please wait.");

                    System.Threading.Tasks.Task.Run(() =>
                    {
                        Connection.DeleteGroupModelExtra(_adapter[position].ID);

                        RunOnUiThread(() =>
                        {
                            DismissProgressDialog();
                            UpdateGroupList();
                        });
                    });
                })
                                         .SetNegativeButton("No", (sender, args) => { })
                                         .SetCancelable(true)
                                         .SetMessage("Are you sure you want to delete this group?")
                                         .SetTitle("Delete")
                                         .Show();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Any returning child activity clears the open guard; only a return from
            // AddGroupActivity reloads the list.
            _isActivityRunning = false;

            if (requestCode == ActivityResult.AddGroup)
                UpdateGroupList();
        }

        /// <summary>
        /// Request codes passed to StartActivityForResult and compared in OnActivityResult.
        /// </summary>
        struct ActivityResult
        {
            public const int AddGroup = 0;
            public const int GroupInfo = 1;
        }

        private void UpdateGroupList()
        {
            // Takes a fresh list of the stored groups.
            GroupList = Connection.GetGroupModels().Select(pX => pX).ToList();

            var groupsListView = FindViewById<ListView>(Resource.Id.groups_list_view);

            // Removing the handler before adding it keeps exactly one ItemClick handler, however
            // often the list is rebuilt.
            groupsListView.ItemClick -= groupItem_click;
            groupsListView.ItemClick += groupItem_click;
            _adapter = new GroupListAdapter(this, GroupList);
            
            // A long press on a row then opens the menu built in OnCreateContextMenu.
            RegisterForContextMenu(groupsListView);
            
            groupsListView.Adapter = _adapter;
        }

        public override void OnCreateContextMenu(IContextMenu menu, View v,
            IContextMenuContextMenuInfo menuInfo)
        {
            if (v.Id == Resource.Id.groups_list_view)
            {

                menu.SetHeaderTitle("Options");
                // Item ids and order are the array indexes 0 to 2. Selections are matched by
                // title, so these strings must equal the cases in OnContextItemSelected.
                string[] menuItems = new[] { "Open", "Delete", "Cancel" };
                for (int i = 0; i < menuItems.Length; i++)
                    menu.Add(0, i, i, menuItems[i]);
            }
        }

        public override bool OnContextItemSelected(IMenuItem item)
        {
            var info = (AdapterView.AdapterContextMenuInfo)item.MenuInfo;
            var menuItemIndex = info.Position;
            // info.Position is the long-pressed row; Cancel matches no case and just closes the
            // menu.
            switch (item.TitleFormatted.ToString())
            {
                case "Open":
                    OpenGroup(menuItemIndex);
                    break;
                case "Delete":
                    RemoveGroup(menuItemIndex);
                    break;
            }
            return base.OnContextItemSelected(item);

        }

        /// <summary>
        /// Adapter over a fixed list; the activity replaces the whole adapter and does not change
        /// its items.
        /// </summary>
        public class GroupListAdapter : BaseAdapter<GroupModel>
        {
            readonly List<GroupModel> _items;
            readonly Activity _context;

            public GroupListAdapter(Activity context, List<GroupModel> items)
                    : base()
            {
                _context = context;
                _items = items;
            }

            public override GroupModel this[int position]
            {
                get { return _items[position]; }
            }

            public override long GetItemId(int position)
            {
                // Row ids are list positions, not group IDs.
                return position;
            }

            public override int Count
            {
                get { return _items.Count; }
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                // Reuses a recycled row when one is given and inflates GroupListItem only
                // otherwise; the name is rewritten either way.
                var view = convertView ?? (_context.LayoutInflater.Inflate(Resource.Layout.GroupListItem, null));

                var groupName = view.FindViewById<TextView>(Resource.Id.groupname);

                groupName.Text = _items[position].Name;

                return view;
            }
        }
    }
}
