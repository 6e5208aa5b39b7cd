/*
 * Lets the user see the stored password again after answering the security question saved in
 * UserPreferences. OnCreate finds the question whose key matches the saved key and shows its text.
 * The submit button runs CheckAnswer, which compares the typed answer with the stored one. On a
 * match it writes the stored password into the password field; an empty or wrong answer only shows
 * a toast.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using System.Linq;
using Ninject;
using Evteria.IOC;
using Evteria.Models;
using Evteria.LanguageManager;

namespace Evteria
{
    [Activity(Label = "Remote Operator",
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ForgotPasswordActivity : BaseActivity
    {
        public ForgotPasswordActivity()
        {
            IOCContainer.InitIOCContainer(new EvteriaModule());
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.forgotPassword);
            
            var submitButton = FindViewById<Button>(Resource.Id.bottomButtonRight);
            submitButton.Click += CheckAnswer;
            var cancelButton = FindViewById<Button>(Resource.Id.bottomButtonLeft);
            cancelButton.Click += delegate
            {
                Finish();
            };

            // First throws if no question's key equals the saved key, for example when no security
            // question has been saved yet.
            var question = Dictionary.SecurityQuestions.First(item => item.key == UserPreferences.SecurityQuestion);
            var txtQuestionName = FindViewById<TextView>(Resource.Id.txtQuestionName);
            txtQuestionName.Text = question.value;
        }

        private void CheckAnswer(object sender, System.EventArgs e)
        {
            var txtAnswer = FindViewById<EditText>(Resource.Id.txtAnswer).Text;
            if (string.IsNullOrEmpty(txtAnswer))
            {
                Toast.MakeText(Android.App.Application.Context, "Please enter an answer", ToastLength.Long).Show();
                return;
            }

            // Both sides are lower-cased with the invariant culture, so "Paris" matches "PARIS",
            // but leading or trailing spaces still make the answers differ.
            if (!txtAnswer.ToLowerInvariant().Equals(UserPreferences.SecurityAnswer.ToLowerInvariant()))
            {
                Toast.MakeText(Android.App.Application.Context, "Incorrct answer", ToastLength.Long).Show();
                return;
            }

            // The screen stays open after success, showing the password in this field.
            FindViewById<EditText>(Resource.Id.txtPassword).Text = UserPreferences.Password;
        }
    }
}
