/*
 * Lets the user choose the startup page from a three-level tree. The top level holds the fixed
 * "Favorites" and "Groups" entries, the next the groups stored in the database, and the last each
 * group's PLCs. All nodes are built from the database at the start, but the list shows only the
 * path expanded so far. StartupAdapter holds a flat row list and an array of three selected ids,
 * one per level; handleSelect removes deeper rows and inserts the tapped node's children below it.
 * On open, the caller's startupPage and startupPageId extras are turned into that array and
 * replayed through handleSelect; OK returns the current choice as result extras.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Views;
using System.Collections.Generic;
using System.Linq;
using Android.Util;
using Android.Graphics;
using Communication.Models;
using Ninject;
using Evteria.IOC;
using Evteria.Models;

namespace Evteria
{
    [Activity(Label = "Remote Operator", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SelectStartupActivity : BaseActivity
    {
        public SelectStartupActivity()
        {
            IOCContainer.InitIOCContainer(new EvteriaModule());
        }

        private List<GroupModel> groupList;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.startupSettings);

            groupList = Communication.Data.Database.Connection.GetGroupModels().Select(pX => pX).ToList();
            var startupList = FindViewById<ListView>(Resource.Id.startupList);

            // build pages list
            var items = new List<StartupItem>();
            // we'll keep track of the selected item using an int array
            // selected[] = {
            //   0: Favorites / Groups
            //   1: Group id / 0
            //   2: Plc id / 0
            // }
            var selected = new int[] { 0, 0, 0 };

            // add current selection
            var startupPage = Intent.GetStringExtra("startupPage");
            // Defaults to 0 when the extra is absent; the "Favorites" and "Groups" pages carry no
            // real id.
            var startupPageId = Intent.GetIntExtra("startupPageId", 0);
            // "Groups" needs only level 0 set; "Group" and "Plc" are resolved in the loop below
            // when an id matches.
            if (startupPage == "Groups")
            {
                selected[0] = 1;
            }

            // The two fixed entries use ids 0 and 1, so level 0 of selected holds the id of the
            // chosen top entry directly.
            items.Add(new StartupItem() { id = 0, name = "Favorites", pageType = StartupItem.PageType.General });

            var groups = new StartupItem() { id = 1, name = "Groups", pageType = StartupItem.PageType.General };
            foreach(var group in groupList)
            {
                var groupItem = new StartupItem() { id = group.ID, name = group.Name, pageType = StartupItem.PageType.Group };
                if (startupPage == "Group" && startupPageId == group.ID)
                {
                    // Replaces the whole array so the Groups entry and this group are both marked,
                    // with no PLC chosen.
                    selected = new int[] { 1, group.ID, 0 };
                }

                foreach (var plc in Communication.Data.Database.Connection.GetPlcModelByGroupID(group.ID).Select(pX => pX).ToList())
                {
                    var plcItem = new StartupItem() { id = plc.ID, name = plc.NickName, pageType = StartupItem.PageType.PLC };
                    if (startupPage == "Plc" && startupPageId == plc.ID)
                    {
                        // Example: startupPage "Plc" with id 7, found under group 3, gives {1, 3,
                        // 7}.
                        selected = new int[] { 1, group.ID, plc.ID };
                    }
                    groupItem.children.Add(plcItem);
                }
                groups.children.Add(groupItem);
            }
            items.Add(groups);
            
            var adapter = new StartupAdapter(this, items, selected);
            startupList.Adapter = adapter;
            startupList.ItemClick += (sender, args) =>
            {
                // Position indexes the adapter's current flat list, which changes as handleSelect
                // removes and inserts rows.
                adapter.handleSelect(adapter[args.Position]);
            };
            
            // adapter.handleSelect() will override selected[] values, so we must use a copy
            var selectedClone = selected.Select(pX => pX).ToArray();
            // Replays the saved path one level at a time. For {1, 3, 7} it selects Groups, which
            // inserts the group rows, then group 3, which inserts its PLCs, then PLC 7. Each
            // search runs on items, the same list the adapter changes, so a level's rows exist
            // only after the previous level has been selected. A level with no matching row means
            // deeper rows are never inserted.
            for (var pageType = 0; pageType < 3; pageType++)
            {
                var item = items.FirstOrDefault(pX => (int)pX.pageType == pageType && pX.id == selectedClone[pageType]);
                if (item != null)
                {
                    adapter.handleSelect(item);
                }
            }


            var cancelButton = FindViewById<Button>(Resource.Id.bottomButtonLeft);
            cancelButton.Click += delegate
            {
                Finish();
            };

            var okButton = FindViewById<Button>(Resource.Id.bottomButtonRight);
            okButton.Click += delegate
            {
                // If the user tapped nothing, this returns the selection made by the replay above.
                var data = adapter.saveStartup();
                SetResult(Result.Ok, data);
                Finish();
            };
        }

        /// <summary>
        /// One node of the startup tree. The meaning of id depends on pageType: 0 or 1 for the
        /// fixed entries, the database ID for groups and PLCs. Children holds the next level down.
        /// </summary>
        public class StartupItem
        {
            public int id;
            public PageType pageType;
            public string name;
            public List<StartupItem> children;

            public StartupItem()
            {
                this.children = new List<StartupItem>();
            }

            /// <summary>
            /// The values 0, 1 and 2 serve both as indexes into the selected-id array and as indent
            /// levels in the list.
            /// </summary>
            public enum PageType { General, Group, PLC };
        }

        /// <summary>
        /// Shows a flat, changing list of StartupItem rows and tracks the chosen path in an array
        /// of three ids. The array is the one OnCreate passes in, not a copy, so handleSelect
        /// writes into the caller's array.
        /// </summary>
        public class StartupAdapter : BaseAdapter<StartupItem>
        {
            private readonly List<StartupItem> _items;
            private readonly Activity _context;
            /// <summary>
            /// One id per level, indexed by (int)PageType; handleSelect sets deeper levels to 0
            /// when a shallower one is chosen.
            /// </summary>
            private int[] _selectedIndex;
            /// <summary>
            /// Level and name of the most recent handleSelect call; saveStartup builds its result
            /// from them.
            /// </summary>
            private int pageType;
            private string pageName;

            public StartupAdapter(Activity context, List<StartupItem> items, int[] selected)
            {
                _context = context;
                _items = items;
                _selectedIndex = selected;
            }

            public override StartupItem this[int position] => _items[position];

            public override long GetItemId(int position) => position;

            public override int Count => _items.Count;

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                var view = convertView ??
                               _context.LayoutInflater.Inflate(Resource.Layout.startupItem, null);
                var textView = view.FindViewById<TextView>(Resource.Id.startupItemText);
                textView.Text = _items[position].name;
                // A row is highlighted when the selected id at its level equals its own id; with
                // {1, 3, 0}, the Groups row and group 3 are drawn white on the row background.
                textView.SetBackgroundResource((_selectedIndex[(int)_items[position].pageType] == _items[position].id) ? Resource.Drawable.rowBackground : 0);
                textView.SetTextColor((_selectedIndex[(int)_items[position].pageType] == _items[position].id) ? Android.Graphics.Color.White : Android.Graphics.Color.Black);

                var verticalPadding = dpToPixels(5);
                // Left padding grows by 50 dp per level: 10 dp for the fixed entries, 60 for
                // groups and 110 for PLCs.
                view.SetPadding(dpToPixels(10 + (50 * (int)_items[position].pageType)), verticalPadding, dpToPixels(10), verticalPadding);
                return view;
            }

            /// <summary>
            /// Choosing an item at level n stores its id, zeroes the deeper levels, and drops every
            /// row deeper than n. It then inserts only this item's children right after it. For
            /// example, tapping group 3 while group 2's PLCs are shown removes those PLCs, keeps
            /// every group row and inserts group 3's PLCs; tapping Favorites removes all group and
            /// PLC rows.
            /// </summary>
            public void handleSelect(StartupItem item)
            {
                pageType = (int)item.pageType;
                pageName = item.name;
                _selectedIndex[pageType] = item.id;
                for (var i = pageType + 1; i < 3; i++)
                {
                    // reset for all other types
                    _selectedIndex[i] = 0;
                }

                // remove all children
                _items.RemoveAll((x) => (int)(x.pageType) > pageType);

                // The tapped item sits at level n and is never removed by the line above, so its
                // position is still found.
                var indexOfItem = _items.IndexOf(item);
                _items.InsertRange(indexOfItem + 1, item.children);
                NotifyDataSetChanged();
            }

            /// <summary>
            /// preferences
            /// </summary>
            /// <returns></returns>
            public Intent saveStartup()
            {
                // Maps the last chosen level to a page string. Level 0 becomes "Favorites" or
                // "Groups" depending on its id, level 1 becomes "Group" and level 2 "Plc". The id
                // sent back is that level's slot, so for level 0 it is 0 or 1. If handleSelect
                // never ran, the level is 0 and the name is null.
                var startupPage = "Favorites";
                switch(pageType)
                {
                    case 0:
                        startupPage = _selectedIndex[0] == 0 ? "Favorites" : "Groups";
                        break;
                    case 1:
                        startupPage = "Group";
                        break;
                    case 2:
                        startupPage = "Plc";
                        break;
                }
                var data = new Intent();
                data.PutExtra("startupPage", startupPage);
                data.PutExtra("startupPageId", _selectedIndex[pageType]);
                data.PutExtra("startupPageName", pageName);
                return data;
            }

            /// <summary>
            /// padding in dp to pixels
            /// </summary>
            /// <param name="dp"></param>
            /// <returns>pixels</returns>
            private int dpToPixels(int dp)
            {
                // ApplyDimension scales by screen density, so 10 dp becomes 20 px at density 2.0;
                // the cast drops any fraction.
                return (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, dp, _context.Resources.DisplayMetrics);
            }
        }
    }
}
