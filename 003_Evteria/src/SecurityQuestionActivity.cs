/*
 * Lets the user pick one security question from the localized list, type an answer, and save both
 * into UserPreferences. A private QuestionAdapter keeps the index of the highlighted row. Both a
 * tap on a row and the question already saved when the screen opens go through SetSelected, which
 * redraws the list. Save stores the highlighted question's key and the answer text; cancel leaves
 * the preferences as they were.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using Ninject;
using Evteria.IOC;
using Evteria.Models;

namespace Evteria
{
    [Activity(Label = "Remote Operator", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SecurityQuestionActivity : BaseActivity
    {
        public SecurityQuestionActivity()
        {
            IOCContainer.InitIOCContainer(new EvteriaModule());
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.securityQuestion);

            var questionsList = FindViewById<ListView>(Resource.Id.questionsList);
            var questions = LanguageManager.Dictionary.SecurityQuestions;
            var adapter = new QuestionAdapter(this, questions);
            questionsList.Adapter = adapter;
            // The row position equals the array index because the adapter shows the questions in
            // array order.
            questionsList.ItemClick += (sender, args) => { adapter.SetSelected(args.Position); };

            if (!string.IsNullOrEmpty(UserPreferences.SecurityQuestion))
            {
                // FindIndex returns -1 when the saved key is not in the current list; SetSelected
                // then stores -1, which matches no row, so nothing is highlighted.
                var answerIndex = Array.FindIndex(questions,
                    (item) => item.key == UserPreferences.SecurityQuestion);
                adapter.SetSelected(answerIndex);
                questionsList.SetSelection(answerIndex);

                // The saved answer is filled in only when a question was saved, so the user edits
                // the old answer rather than retyping it.
                FindViewById<EditText>(Resource.Id.txtAnswer).Text = UserPreferences.SecurityAnswer;
            }

            var cancelButton = FindViewById<Button>(Resource.Id.bottomButtonLeft);
            cancelButton.Click += delegate
            {
                Finish();
            };

            var saveButton = FindViewById<Button>(Resource.Id.bottomButtonRight);
            saveButton.Click += delegate
            {
                // Stores the question's key rather than its displayed text; ForgotPasswordActivity
                // finds the text again by matching this key.
                UserPreferences.SecurityQuestion = adapter.SelectedItem;
                UserPreferences.SecurityAnswer = FindViewById<EditText>(Resource.Id.txtAnswer).Text;

                Finish();
            };
        }

        private class QuestionAdapter : BaseAdapter<LanguageManager.Dictionary.QuestionItem>
        {
            /// <summary>
            /// Starts at 0, so the first question is highlighted, and is the one saved, if the user
            /// never taps a row.
            /// </summary>
            private int selectedItem = 0;

            private readonly LanguageManager.Dictionary.QuestionItem[] _questions;
            private readonly Activity _context;

            /// <summary>
            /// Key of the highlighted question, read by the save handler.
            /// </summary>
            public string SelectedItem => _questions[selectedItem].key;

            public QuestionAdapter(Activity context, LanguageManager.Dictionary.QuestionItem[] questions)
            {
                _context = context;
                _questions = questions;
            }

            public override LanguageManager.Dictionary.QuestionItem this[int position] => _questions[position];

            public override long GetItemId(int position) => position;

            public override int Count => _questions.Length;

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                var question = _questions[position];
                // Reuses a recycled row when one is passed in; the built-in single-choice layout
                // provides the Text1 view used below.
                var view = convertView ?? _context.LayoutInflater.Inflate(Android.Resource.Layout.SelectDialogSingleChoice, null);

                var textView = view.FindViewById<TextView>(Android.Resource.Id.Text1);
                textView.Text = question.value;
                textView.SetTextSize(Android.Util.ComplexUnitType.Sp, 18);

                if (position == selectedItem)
                {
                    textView.SetBackgroundResource(Resource.Drawable.rowBackground);
                    return view;
                }

                // Clearing the background is needed because a recycled row may still carry the
                // highlight it had at another position.
                textView.SetBackgroundResource(0);
                return view;
            }

            public void SetSelected(int position)
            {
                selectedItem = position;
                // Makes the list rebuild its visible rows, so the old highlight disappears and the
                // new one is drawn.
                NotifyDataSetChanged();
            }
        }
    }
}
