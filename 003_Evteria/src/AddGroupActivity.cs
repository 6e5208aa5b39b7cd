/*
 * Shows a form for creating a group from a name and an optional comment, and stores the group
 * through the shared database connection. The OK handler reads both text fields only when it is
 * tapped. If the name is empty it shows a toast and leaves the screen open; otherwise it saves a
 * new GroupModel and closes. Cancel closes without saving, and the header help icon opens
 * HelpActivity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Communication.Models;
using Ninject;
using Evteria.IOC;
using Evteria.Models;

namespace Evteria
{
    [Activity(Label = "Remote Operator", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class AddGroupActivity : BaseActivity
    {
        public AddGroupActivity()
        {
            // Called from the constructor, so it runs before OnCreate each time Android creates
            // this activity.
            IOCContainer.InitIOCContainer(new EvteriaModule());
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.addGroup);

            var headerHelpButton = FindViewById<ImageView>(Resource.Id.headerHelpButton);
            headerHelpButton.Click += delegate
            {
                var intent = new Intent(this, typeof(HelpActivity));
                // HelpActivity appends this "section" value to its help page URL as the anchor to
                // scroll to.
                intent.PutExtra("section", "Add_Group");
                StartActivity(intent);
            };
            var cancelButton = FindViewById<Button>(Resource.Id.bottomButtonLeft);
            cancelButton.Click += delegate
            {
                Finish();
            };

            var okButton = FindViewById<Button>(Resource.Id.bottomButtonRight);
            okButton.Click += delegate
            {
                var name = FindViewById<EditText>(Resource.Id.txtAddGroupName).Text;
                var comment = FindViewById<EditText>(Resource.Id.txtAddGroupComment).Text;
                // Only null or empty text is rejected, so a name made only of spaces is accepted.
                if (string.IsNullOrEmpty(name))
                {
                    Toast.MakeText(this, "Enter Group name", ToastLength.Long).Show();
                    return;
                }
                var groupModel = new GroupModel() { Name = name, Comment = comment };
                Communication.Data.Database.Connection.SaveGroupModel(groupModel);

                Finish();
            };
        }
    }
}
