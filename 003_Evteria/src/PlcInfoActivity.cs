/*
 * Shows and edits one PLC record held in the static plcModel, split into communication, system and
 * location pages that the three title views switch between like tabs. OnCreate fills every page
 * from plcModel when it is set, then wires the buttons. Save validates the required boxes and asks
 * the database whether another PLC clashes, then copies every field back into plcModel and
 * finishes with Result.Ok. Cancel and Back finish with Result.Canceled. Test and Refresh both read
 * the current address boxes and query the PLC on a worker thread behind a progress dialog. Refresh
 * also writes the returned version data into plcModel, the system page and the database at once,
 * independent of Save.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Communication.Data;
using Communication.Models;
using Ninject;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evteria.ComDriver;
using Evteria.IOC;
using Evteria.Models;
using Evteria.UI;

namespace Evteria
{
    [Activity(Label = "Remote Operator", ScreenOrientation = ScreenOrientation.Portrait)]
    public class PlcInfoActivity : BaseActivity
    {
        /// <summary>
        /// Shared by all instances and never assigned in this class. OnCreate reads it, and Save
        /// and Refresh change its properties in place, so code holding the same object sees the
        /// edits. When it is null, the pages stay empty and the spinners get no adapters.
        /// </summary>
        public static PlcModel plcModel;

        /// <summary>
        /// Initializes the IOC container with EvteriaModule each time an instance is constructed,
        /// so it is set up before OnCreate runs.
        /// </summary>
        public PlcInfoActivity()
        {
            IOCContainer.InitIOCContainer(new EvteriaModule());
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.PlcInfoLayout);

            ImageView buttoHelp = FindViewById<ImageView>(Resource.Id.button_help);
            // Opens HelpActivity and passes the "section" extra, so the help screen can tell which
            // page asked for it.
            buttoHelp.Click += delegate
            {
                var helpIntent = new Intent(this, typeof(HelpActivity));
                helpIntent.PutExtra("section", "PLC_Info");
                StartActivity(helpIntent);
            };
            TextView title_com = FindViewById<TextView>(Resource.Id.title_com);
            TextView title_sys = FindViewById<TextView>(Resource.Id.title_sys);
            TextView title_loc = FindViewById<TextView>(Resource.Id.title_loc);
            ScrollView content_com = FindViewById<ScrollView>(Resource.Id.content_com);
            ScrollView content_sys = FindViewById<ScrollView>(Resource.Id.content_sys);
            ScrollView content_loc = FindViewById<ScrollView>(Resource.Id.content_loc);

            // Each page layout is inflated once and placed inside its scroll view. Later lookups
            // search these containers by id, so the ids must exist in the matching page layout.
            View viewCM = LayoutInflater.Inflate(Resource.Layout.PlcInfoCommunitionPage, null);
            content_com.AddView(viewCM);
            View viewSystem = LayoutInflater.Inflate(Resource.Layout.PlcInfoSystemPage, null);
            content_sys.AddView(viewSystem);
            View viewLocation = LayoutInflater.Inflate(Resource.Layout.PlcInfoLocationPage, null);
            content_loc.AddView(viewLocation);

            // Each title handler underlines its own title, clears the other two, and shows only
            // its own page, so exactly one page is visible after any tap.
            title_com.Click += (s, e) =>
            {
                title_com.SetBackgroundResource(Resource.Drawable.bound_line);
                title_sys.SetBackgroundResource(Resource.Drawable.bound_line_none);
                title_loc.SetBackgroundResource(Resource.Drawable.bound_line_none);
                content_com.Visibility = ViewStates.Visible;
                content_sys.Visibility = ViewStates.Gone;
                content_loc.Visibility = ViewStates.Gone;
            };
            title_sys.Click += (s, e) =>
            {
                title_com.SetBackgroundResource(Resource.Drawable.bound_line_none);
                title_sys.SetBackgroundResource(Resource.Drawable.bound_line);
                title_loc.SetBackgroundResource(Resource.Drawable.bound_line_none);
                content_com.Visibility = ViewStates.Gone;
                content_sys.Visibility = ViewStates.Visible;
                content_loc.Visibility = ViewStates.Gone;
            };
            title_loc.Click += (s, e) =>
            {
                title_com.SetBackgroundResource(Resource.Drawable.bound_line_none);
                title_sys.SetBackgroundResource(Resource.Drawable.bound_line_none);
                title_loc.SetBackgroundResource(Resource.Drawable.bound_line);
                content_com.Visibility = ViewStates.Gone;
                content_sys.Visibility = ViewStates.Gone;
                content_loc.Visibility = ViewStates.Visible;
            };

            // Keeps the soft keyboard hidden when the screen opens and pans the window rather than
            // resizing it when a box takes focus.
            Window.SetSoftInputMode(Android.Views.SoftInput.StateHidden | Android.Views.SoftInput.AdjustPan);

            // The Save handler captures these. They stay null when plcModel is null, and in that
            // case Save leaves GroupID and TimeZone unchanged.
            List<GroupModel> groupList = null;
            List<TimeZoneIndexItem> timeList = null;

            if (plcModel != null)
            {
                var ip = content_com.FindViewById<EditText>(Resource.Id.plcinfo_ip);
                var name = content_com.FindViewById<EditText>(Resource.Id.plcinfo_name);
                var nickName = content_com.FindViewById<EditText>(Resource.Id.plcinfo_nickname);
                var port = content_com.FindViewById<EditText>(Resource.Id.plcinfo_port);
                var network = content_com.FindViewById<EditText>(Resource.Id.plcinfo_network);
                var retries = content_com.FindViewById<EditText>(Resource.Id.plcinfo_retries);
                var timeout = content_com.FindViewById<EditText>(Resource.Id.plcinfo_timeout);

                ip.Text = plcModel.Ip;
                name.Text = plcModel.Name; 
                nickName.Text = plcModel.NickName;
                if (plcModel.Port != 0)
                {
                    port.Text = plcModel.Port.ToString();
                }
                if (plcModel.NetworkID != 0)
                {
                    network.Text = plcModel.NetworkID.ToString();
                }
                if (plcModel.Retries != 0)
                {
                    retries.Text = plcModel.Retries.ToString();
                }
                if (plcModel.TimeOut != 0)
                {
                    timeout.Text = plcModel.TimeOut.ToString();
                }

                var model = content_sys.FindViewById<EditText>(Resource.Id.model);
                var hwRevision = content_sys.FindViewById<EditText>(Resource.Id.hwrevision);
                var os = content_sys.FindViewById<EditText>(Resource.Id.os);
                var boot = content_sys.FindViewById<EditText>(Resource.Id.boot);
                var binlib = content_sys.FindViewById<EditText>(Resource.Id.binlib);
                var factoryBoot = content_sys.FindViewById<EditText>(Resource.Id.factoryboot);

                model.Text = plcModel.ModelType;
                hwRevision.Text = plcModel.HWRevision;
                os.Text = plcModel.OSVersion;
                boot.Text = plcModel.Boot;
                binlib.Text = plcModel.BinLib;
                factoryBoot.Text = plcModel.FactoryBoot;


                var project = content_loc.FindViewById<EditText>(Resource.Id.project);
                var location = content_loc.FindViewById<EditText>(Resource.Id.location);
                var contact = content_loc.FindViewById<EditText>(Resource.Id.contact);
                var phone = content_loc.FindViewById<EditText>(Resource.Id.phone);
                var address = content_loc.FindViewById<EditText>(Resource.Id.address);
                var city = content_loc.FindViewById<EditText>(Resource.Id.city);
                var state = content_loc.FindViewById<EditText>(Resource.Id.state);
                var country = content_loc.FindViewById<EditText>(Resource.Id.country);
                var additional = content_loc.FindViewById<EditText>(Resource.Id.additional);

                project.Text = plcModel.ProjectName;
                location.Text = plcModel.Location;
                contact.Text = plcModel.ContactPerson;
                phone.Text = plcModel.Phone;
                address.Text = plcModel.Address;
                city.Text = plcModel.City;
                state.Text = plcModel.State;
                country.Text = plcModel.Country;
                additional.Text = plcModel.Additional;

                var checkBox = content_loc.FindViewById<CheckBox>(Resource.Id.favorite_checkbox);
                checkBox.Checked = plcModel.IsInFavorites;

                var group = FindViewById<Spinner>(Resource.Id.groups);
                // The group list and the spinner labels come from the same list, so spinner
                // position i always means groupList[i]. Example: with groups [A with ID 3, B with
                // ID 7] and GroupID 7, FindIndex gives 1, so B is shown. Saving at position 1 then
                // gives back ID 7.
                groupList = Database.Connection.GetGroupModels().Select(pX => { return pX; }).ToList();
                var adapter = new ArrayAdapter<string>(this,
                    Android.Resource.Layout.SimpleSpinnerItem, groupList.Select(item => item.Name).ToList());
                adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                group.Adapter = adapter;
                group.SetSelection(groupList.FindIndex(item => item.ID == plcModel.GroupID));

                var time = FindViewById<Spinner>(Resource.Id.timezone);
                // Time zones use the same position-to-list scheme, but the selection is matched on
                // each item's Index rather than on its position.
                timeList = TimeZoneIndex.TimeZoneList;
                var timeAdapter = new ArrayAdapter<string>(this,
                    Android.Resource.Layout.SimpleSpinnerItem, timeList.Select(item => item.NameOfTimeZone).ToList());
                timeAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                time.Adapter = timeAdapter;
                time.SetSelection(timeList.FindIndex(item => item.Index == plcModel.TimeZone));

                var control = FindViewById<Spinner>(Resource.Id.plcControl);
                // Two fixed choices in a fixed order. ViewOnly true selects position 0 ("View
                // Only") and false selects 1, and Save maps position 0 back to true and any other
                // position to false.
                List<string> controlList = new List<string>();
                controlList.Add("View Only");
                controlList.Add("Full Control");
                ArrayAdapter<string> adapterControl = new ArrayAdapter<string>(this,
                    Android.Resource.Layout.SimpleSpinnerItem, controlList);
                adapterControl.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                control.Adapter = adapterControl;
                control.SetSelection(plcModel.ViewOnly ? 0 : 1);

            }

            // Get our button from the layout resource,
            // and attach an event to it
            Button savebutton = FindViewById<Button>(Resource.Id.save_button);
            Button cancelbutton = FindViewById<Button>(Resource.Id.cancel_button);
            Button testButton = FindViewById<Button>(Resource.Id.test_button);
            Button refreshButton = FindViewById<Button>(Resource.Id.refresh_button);


            // Save runs every check before touching plcModel, so a rejected save leaves the model
            // exactly as it was.
            savebutton.Click += delegate
            {
                // The checks run in order: nickname, then name, then host. Only the first empty
                // box produces a message before the handler returns.
                if (String.IsNullOrEmpty(content_com.FindViewById<EditText>(Resource.Id.plcinfo_nickname).Text))
                {
                    Toast.MakeText(this, "Enter Nickname", ToastLength.Long).Show();
                    return;
                }

                if (String.IsNullOrEmpty(content_com.FindViewById<EditText>(Resource.Id.plcinfo_name).Text))
                {
                    Toast.MakeText(this, "Enter PLC Name", ToastLength.Long).Show();
                    return;
                }

                if (String.IsNullOrEmpty(content_com.FindViewById<EditText>(Resource.Id.plcinfo_ip).Text))
                {
                    Toast.MakeText(this, "Enter Host/IP", ToastLength.Long).Show();
                    return;
                }
                
                // Port and network are passed as the raw box text, not parsed numbers, together
                // with the current record's ID as a string. A true result shows the message and
                // stops the save.
                if (Database.Connection.CheckPlcExists(
                   content_com.FindViewById<EditText>(Resource.Id.plcinfo_nickname).Text,
                   content_com.FindViewById<EditText>(Resource.Id.plcinfo_ip).Text,
                   content_com.FindViewById<EditText>(Resource.Id.plcinfo_port).Text,
                   content_com.FindViewById<EditText>(Resource.Id.plcinfo_network).Text, PlcInfoActivity.plcModel.ID.ToString()))
                {
                    Toast.MakeText(this, "PLC with the same Nickame or IP and Port and Network Id combination already exists", ToastLength.Long).Show();
                    return;
                }
                    
                plcModel.Ip = content_com.FindViewById<EditText>(Resource.Id.plcinfo_ip)?.Text;
                plcModel.Name = content_com.FindViewById<EditText>(Resource.Id.plcinfo_name)?.Text;
                plcModel.NickName = content_com.FindViewById<EditText>(Resource.Id.plcinfo_nickname)?.Text;
                // An empty box, or text that is not a 32-bit number, is stored as 0 (as in
                // AddPlcActivity), which matches OnCreate leaving the box blank when a value is 0,
                // so an empty field survives a save and reload.
                plcModel.Port = Int32.TryParse(content_com.FindViewById<EditText>(Resource.Id.plcinfo_port)?.Text, out int port) ? port : 0;
                plcModel.NetworkID = Int32.TryParse(content_com.FindViewById<EditText>(Resource.Id.plcinfo_network)?.Text, out int network) ? network : 0;
                plcModel.Retries = Int32.TryParse(content_com.FindViewById<EditText>(Resource.Id.plcinfo_retries)?.Text, out int retries) ? retries : 0;
                plcModel.TimeOut = Int32.TryParse(content_com.FindViewById<EditText>(Resource.Id.plcinfo_timeout)?.Text, out int timeout) ? timeout : 0;
                // Reads back the control spinner: position 0 means view only, and position 1 means
                // full control.
                plcModel.ViewOnly = FindViewById<Spinner>(Resource.Id.plcControl).SelectedItemPosition == 0;


                plcModel.ModelType = content_sys.FindViewById<EditText>(Resource.Id.model)?.Text;
                plcModel.HWRevision = content_sys.FindViewById<EditText>(Resource.Id.hwrevision)?.Text;
                plcModel.OSVersion = content_sys.FindViewById<EditText>(Resource.Id.os)?.Text;
                plcModel.Boot = content_sys.FindViewById<EditText>(Resource.Id.boot)?.Text;
                plcModel.BinLib = content_sys.FindViewById<EditText>(Resource.Id.binlib)?.Text;
                plcModel.FactoryBoot = content_sys.FindViewById<EditText>(Resource.Id.factoryboot)?.Text;

                plcModel.ProjectName = content_loc.FindViewById<EditText>(Resource.Id.project)?.Text;
                plcModel.Location = content_loc.FindViewById<EditText>(Resource.Id.location)?.Text;
                plcModel.ContactPerson = content_loc.FindViewById<EditText>(Resource.Id.contact)?.Text;
                plcModel.Phone = content_loc.FindViewById<EditText>(Resource.Id.phone)?.Text;
                plcModel.Address = content_loc.FindViewById<EditText>(Resource.Id.address)?.Text;
                plcModel.City = content_loc.FindViewById<EditText>(Resource.Id.city)?.Text;
                plcModel.State = content_loc.FindViewById<EditText>(Resource.Id.state)?.Text;
                plcModel.Country = content_loc.FindViewById<EditText>(Resource.Id.country)?.Text;
                plcModel.Additional = content_loc.FindViewById<EditText>(Resource.Id.additional)?.Text;
                // If the checkbox cannot be found, the null-conditional yields null and the
                // coalesce stores false.
                plcModel.IsInFavorites = content_loc.FindViewById<CheckBox>(Resource.Id.favorite_checkbox)?.Checked ?? false;

                if (groupList != null)
                {
                    // ElementAtOrDefault returns null for a position outside the list, such as -1
                    // when nothing is selected. GroupID then keeps its previous value instead of
                    // throwing.
                    var selectedGroup = groupList.ElementAtOrDefault(FindViewById<Spinner>(Resource.Id.groups).SelectedItemPosition);
                    if (selectedGroup != null)
                    {
                        plcModel.GroupID = selectedGroup.ID;
                    }
                }

                if (timeList != null)
                {
                    // The same guard applies here: an unmatched position leaves TimeZone
                    // unchanged. On a match, the item's Index is stored rather than its position.
                    var selectedTime = timeList.ElementAtOrDefault(FindViewById<Spinner>(Resource.Id.timezone).SelectedItemPosition);
                    if (selectedTime != null)
                    {
                        plcModel.TimeZone = selectedTime.Index;
                    }
                }

                // This handler only updates the in-memory plcModel and writes nothing to the
                // database itself. The Ok result signals to the caller that the model was changed.
                SetResult(Result.Ok);
                Finish();
            };

            // Unsaved box edits are dropped. Any Refresh already applied to plcModel and stored in
            // the database stays in place.
            cancelbutton.Click += delegate
            {
                SetResult(Result.Canceled);
                Finish();
            };

            // The connection check blocks, so it runs inside Task.Run. The awaiting handler
            // resumes on the UI thread, which is where the result dialogs are built.
            testButton.Click += async delegate 
            {
                ShowProgressDialog("Checking Connection");
                bool isConnected = false;
                await Task.Run(() =>
                        {
                            ComDriveExceptions lastEx = null;
                            // The check counts as successful when it returns any version object;
                            // lastEx is not inspected. Empty or non-numeric port or network boxes
                            // are passed as 0, using the same rule as Save.
                            isConnected = (Ethernet.CheckConnectionAndVersion(content_com.FindViewById<EditText>(Resource.Id.plcinfo_ip).Text, Int32.TryParse(content_com.FindViewById<EditText>(Resource.Id.plcinfo_port)?.Text, out int port) ? port : 0, content_com.FindViewById<EditText>(Resource.Id.plcinfo_name).Text, Int32.TryParse(content_com.FindViewById<EditText>(Resource.Id.plcinfo_network)?.Text, out int network) ? network : 0, out lastEx) != null);
                            // Runs on the worker thread before control returns, so the progress
                            // dialog is gone before the result dialog is shown.
                            DismissProgressDialog();
                        });
                // isConnected is written inside the task and read here only after the await
                // completes, so it holds the final result.
                if (isConnected)
                {
                    new AlertDialog.Builder(this).SetPositiveButton("Ok", (sender, args) => { }).SetMessage("Connection to PLC Successful.").SetTitle("Connection Success").Show();
                }
                else
                {
                    new AlertDialog.Builder(this).SetPositiveButton("Ok", (sender, args) => { }).SetMessage("Connection to PLC Failed.").SetTitle("Connection Error").Show();
                }
            };

            // Refresh makes the same call as Test but keeps the returned version object so it can
            // fill the system page.
            refreshButton.Click += async delegate
            {
                ShowProgressDialog("Receiving Info");
                PlcVersion info = null;
                await Task.Run(() =>
                {
                    ComDriveExceptions lastEx = null;
                    // Uses the same host, port, name and network parsing as Test. An empty or
                    // non-numeric port or network box is sent as 0.
                    info = Ethernet.CheckConnectionAndVersion(content_com.FindViewById<EditText>(Resource.Id.plcinfo_ip).Text, Int32.TryParse(content_com.FindViewById<EditText>(Resource.Id.plcinfo_port)?.Text, out int port) ? port : 0, content_com.FindViewById<EditText>(Resource.Id.plcinfo_name).Text, Int32.TryParse(content_com.FindViewById<EditText>(Resource.Id.plcinfo_network)?.Text, out int network) ? network : 0, out lastEx);
                    DismissProgressDialog();
                });
                // A null result means the query failed. In that case plcModel and the system page
                // are left untouched and only the error dialog appears.
                if (info != null)
                {
                    plcModel.ModelType = info.OPLCModel;
                    plcModel.HWRevision = info.HWVersion;
                    plcModel.OSVersion = info.OSVersion;
                    plcModel.Boot = info.Boot;
                    plcModel.BinLib = info.BinLib;
                    plcModel.FactoryBoot = info.FactoryBoot;
                    // FindViewById on the activity reaches these boxes because the system page was
                    // added to the activity's view tree in OnCreate.
                    FindViewById<EditText>(Resource.Id.model).Text = plcModel.ModelType;
                    FindViewById<EditText>(Resource.Id.hwrevision).Text = plcModel.HWRevision;
                    FindViewById<EditText>(Resource.Id.os).Text = plcModel.OSVersion;
                    FindViewById<EditText>(Resource.Id.boot).Text = plcModel.Boot;
                    FindViewById<EditText>(Resource.Id.binlib).Text = plcModel.BinLib;
                    FindViewById<EditText>(Resource.Id.factoryboot).Text = plcModel.FactoryBoot;

                    // Refreshed data is written to the database straight away, so it persists even
                    // if the user then presses Cancel or Back.
                    Communication.Data.Database.Connection.SavePlcModel(plcModel);
                }
                else
                {
                    // The message matches Test's failure dialog. The exception returned through
                    // lastEx is not shown.
                    new AlertDialog.Builder(this).SetPositiveButton("Ok", (sender, args) => { }).SetMessage("Connection to PLC Failed.").SetTitle("Connection Error").Show();
                }
            };
        }

        /// <summary>
        /// Back reports Canceled in the same way as the Cancel button. Finish runs before the base
        /// handler, so the result is set before the activity closes.
        /// </summary>
        public override void OnBackPressed()
        {
            SetResult(Result.Canceled);
            Finish();
            base.OnBackPressed();
        }

    }
}
