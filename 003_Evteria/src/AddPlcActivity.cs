/*
 * Lets the user enter a controller's connection details, test them, and store them as a new PLC
 * record in a chosen group. Groups are loaded from the database into the spinner at creation, and
 * the spinner's selected text is later matched back to a group to get its ID. The connection test
 * runs the probe off the UI thread and reports the outcome in a dialog. The add button checks the
 * required text fields, inserts the record, and returns Result.Ok so the caller can reload its
 * list.
 */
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

namespace Evteria
{
    [Activity(Label = "Remote Operator", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class AddPlcActivity : BaseActivity
    {
        /// <summary>
        /// Loaded once in OnCreate in the same order as the spinner entries, so a spinner index and
        /// a list index refer to the same group.
        /// </summary>
        List<GroupModel> groupList;
        List<PlcModel> plcList;

        public AddPlcActivity()
        {
            // Sets up the Ninject container with the app's module before any lifecycle method
            // runs, as the other activities here also do.
            IOCContainer.InitIOCContainer(new Ninject.Modules.INinjectModule[] { new Evteria.Models.EvteriaModule() });
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_add_plc);

            FindViewById<ImageView>(Resource.Id.help_button)
                .Click += (d, e) => //Help Button
            {
                Intent intent = new Intent(this, typeof(HelpActivity));
                intent.PutExtra("section", "Add_PLC");
                StartActivity(intent);
            };

            var groupSpinner = FindViewById<Spinner>(Resource.Id.groupSpinner);

            // The Select(pX => pX) is an identity projection; ToList builds the list that both the
            // spinner labels and the later group lookups use.
            groupList = Database.Connection.GetGroupModels().Select(pX => pX).ToList();
            var adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem,
                                        groupList.Select(item => item.Name).ToList());
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            groupSpinner.Adapter = adapter;

            // With no groups a PLC cannot be assigned, so the screen closes once the user
            // confirms or cancels the dialog.
            if (groupList.Count == 0)
            {
                new AlertDialog.Builder(this)
                    .SetPositiveButton("Ok", (sender, args) =>
                    {
                        Finish();
                    })
                    .SetOnCancelListener(new DialogCancel(this, this, Finish))
                    .SetMessage("Please create a group before adding a PLC.")
                    .SetTitle("Error").Show();
            }

            // The caller may pass a group name to preselect; without it the spinner stays on its
            // first entry.
            var groupName = Intent.GetStringExtra("group");

            if (groupName != null)
            {
                groupSpinner.SetSelection(groupList.FindIndex(item => item.Name == groupName));
            }


            FindViewById<Button>(Resource.Id.connectionTestButton)
                .Click += async (d, e) => //Connection Test Button
            {
                // The progress dialog is shown before the background work starts and is dismissed
                // from inside it once the probe returns.
                ShowProgressDialog("Checking connection...");
                bool isConnected = false;
                await Task.Run(() =>
                {
                    string name = FindViewById<EditText>(Resource.Id.plcNameText).Text;
                    string ip = FindViewById<EditText>(Resource.Id.hostText).Text;
                    int port, networkId;
                    // TryParse leaves 0 when the text is empty or not a number, so a blank port
                    // field probes port 0.
                    int.TryParse(FindViewById<EditText>(Resource.Id.portText).Text, out port);
                    int.TryParse(FindViewById<EditText>(Resource.Id.networkIDText).Text, out networkId);
                    // Any non-null reply from the probe counts as a successful connection; the
                    // reply itself is not kept.
                    isConnected = Ethernet.CheckConnectionAndVersion(ip, port, name, networkId) != null;
                    DismissProgressDialog();
                });
                // This runs after the await, back on the context the click handler started on, so
                // the result dialog is built there.
                if (isConnected)
                {
                    new AlertDialog.Builder(this)
                        .SetPositiveButton("Ok", (sender, args) =>
                        {
                        })
                        .SetMessage("Connection to PLC Successful.")
                        .SetTitle("Connection Success").Show();
                }
                else
                {
                    new AlertDialog.Builder(this)
                        .SetPositiveButton("Ok", (sender, args) =>
                        {
                        })
                        .SetMessage("Connection to PLC Failed.")
                        .SetTitle("Connection Error").Show();
                }
            };

            FindViewById<Button>(Resource.Id.cancelButton)
                .Click += (d, e) => //Cancel Button
            {
                Finish();
            };
            FindViewById<Button>(Resource.Id.addPlcButton)
                .Click += (d, e) => //Add PLC Button
            {
                string nickname = FindViewById<EditText>(Resource.Id.nicknameText).Text;
                string plcName = FindViewById<EditText>(Resource.Id.plcNameText).Text;
                string ip = FindViewById<EditText>(Resource.Id.hostText).Text;
                int port, networkId;
                // Parsed the same way as in the connection test, so an unparsable port or network
                // ID is stored as 0.
                int.TryParse(FindViewById<EditText>(Resource.Id.portText).Text, out port);
                int.TryParse(FindViewById<EditText>(Resource.Id.networkIDText).Text, out networkId);
                var isInFavorites = FindViewById<CheckBox>(Resource.Id.favoritesCheckBox).Checked;
                // Only nickname, PLC name and host are required; the checks stop at the first
                // empty one, so each tap shows at most one toast.
                if (string.IsNullOrEmpty(nickname))
                {
                    Toast.MakeText(this, "Enter Nickname", ToastLength.Long).Show();
                    return;
                }
                if (string.IsNullOrEmpty(plcName))
                {
                    Toast.MakeText(this, "Enter PLC Name", ToastLength.Long).Show();
                    return;
                }
                if (string.IsNullOrEmpty(ip))
                {
                    Toast.MakeText(this, "Enter Host/IP", ToastLength.Long).Show();
                    return;
                }
                // The spinner's selected text is matched back to a group by name; if two groups
                // share a name, the first one wins.
                var currentGroup = groupList.FirstOrDefault(model =>
                                         model.Name == (string)groupSpinner.SelectedItem);
                // When no group matches, for example with an empty group list, the record falls
                // back to group ID 1.
                var newPlc = new PlcModel
                {
                    NickName = nickname,
                    Name = plcName,
                    Ip = ip,
                    Port = port,
                    GroupID = currentGroup?.ID ?? 1,
                    IsInFavorites = isInFavorites,
                    NetworkID = networkId
                };
                // A return of 0 is treated as no row inserted, and the message attributes that to
                // the PLC already existing.
                if (Database.Connection.AddPlcModel(newPlc) == 0)
                {
                    Toast.MakeText(this, "PLC not added. Make sure it is not added already.", ToastLength.Long).Show();
                    return;
                }
                // FavoritesActivity reloads its list only when it gets Result.Ok for its add
                // request.
                SetResult(Result.Ok);
                Finish();
            };
        }
    }
}
