// Stand-in for the Android framework (the phone): activities, the application context and dialogs.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.App
{
    /// <summary>
    /// What a finished activity hands back to the one that started it for a result.
    /// </summary>
    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    /// <summary>
    /// Marks an activity class; the phone reads its screen orientation and configuration changes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; } = ScreenOrientation.Unspecified;
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public bool HardwareAccelerated { get; set; }
    }

    /// <summary>
    /// The application: its context is set by the phone when it boots (a host may set another).
    /// </summary>
    public class Application
    {
        public static Context Context { get; set; }
    }

    /// <summary>
    /// One screen. The phone creates it, runs its lifecycle on the UI thread and keeps the back
    /// stack; the methods here hand the requests over to the phone.
    /// </summary>
    public class Activity : Context
    {
        private readonly HashSet<View> _contextMenuViews = new HashSet<View>();
        private readonly Phone _phone = Phone.Current;

        internal Activity Caller;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        internal bool IsResumed;
        internal bool IsDestroyed;
        internal bool IsAttached;

        public Activity()
        {
            Window = new Window();
        }

        public Intent Intent { get; set; }
        public bool IsFinishing { get; private set; }
        public Window Window { get; }
        public IWindowManager WindowManager => _phone.Display;
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
        public Context ApplicationContext => Application.Context;
        public Android.Media.Stream VolumeControlStream { get; set; }

        /// <summary>
        /// The root of the screen set by SetContentView.
        /// </summary>
        public View ContentView { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void OnLowMemory()
        {
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
        }

        public virtual bool OnContextItemSelected(IMenuItem item)
        {
            return false;
        }

        public virtual bool OnPrepareOptionsMenu(IMenu menu)
        {
            return true;
        }

        public void SetContentView(int layoutResID)
        {
            SetContentView(LayoutInflater.Inflate(layoutResID, null));
        }

        public void SetContentView(View view)
        {
            ContentView = view;
            if (IsAttached)
            {
                view.AttachToWindow();
            }
        }

        public View FindViewById(int id)
        {
            return ContentView?.FindViewById(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindViewById(id);
        }

        public void StartActivity(Type type)
        {
            StartActivity(new Intent(this, type));
        }

        public void StartActivity(Intent intent)
        {
            _phone.Post(() => _phone.StartNow(intent, null, -1));
        }

        public void StartActivityForResult(Type activityType, int requestCode)
        {
            StartActivityForResult(new Intent(this, activityType), requestCode);
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            _phone.Post(() => _phone.StartNow(intent, this, requestCode));
        }

        public void SetResult(Result resultCode)
        {
            SetResult(resultCode, null);
        }

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        /// <summary>
        /// Marks the activity finishing; the phone closes it once the UI thread gets to it.
        /// </summary>
        public void Finish()
        {
            IsFinishing = true;
            _phone.Post(() => _phone.FinishNow(this));
        }

        /// <summary>
        /// No animations are shown.
        /// </summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim)
        {
        }

        /// <summary>
        /// Runs at once when called on the UI thread, otherwise it is queued there. A null action
        /// does nothing, as the runnable the phone makes for it does.
        /// </summary>
        public void RunOnUiThread(Action action)
        {
            if (action == null)
            {
                return;
            }
            if (_phone.IsUiThread)
            {
                action();
            }
            else
            {
                _phone.Post(() => action());
            }
        }

        public void RegisterForContextMenu(View view)
        {
            _contextMenuViews.Add(view);
        }

        internal bool HasContextMenu(View view) => _contextMenuViews.Contains(view);

        internal void PerformCreate() => OnCreate(null);
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
        internal void PerformDestroy() => OnDestroy();
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    /// <summary>
    /// A window over the activity: a title, an optional content layout, and Show/Dismiss.
    /// </summary>
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        private IDialogInterfaceOnCancelListener _cancelListener;

        public Dialog(Context context)
        {
            Context = context;
            Cancelable = true;
        }

        public Context Context { get; }
        public string Title { get; private set; }
        public View ContentView { get; private set; }
        public bool IsShowing { get; private set; }
        public bool Cancelable { get; private set; }

        public void SetTitle(string title)
        {
            Title = title;
        }

        public void SetContentView(int layoutResID)
        {
            ContentView = new LayoutInflater(Context).Inflate(layoutResID, null);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)ContentView?.FindViewById(id);
        }

        public void SetCancelable(bool flag)
        {
            Cancelable = flag;
        }

        public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener)
        {
            _cancelListener = listener;
        }

        public void Show()
        {
            IsShowing = true;
            Phone.Current.ShowDialog(this);
        }

        public void Dismiss()
        {
            IsShowing = false;
            Phone.Current.DismissDialog(this);
        }

        /// <summary>
        /// Dismisses the dialog and tells its cancel listener (the back key does this).
        /// </summary>
        public void Cancel()
        {
            Dismiss();
            _cancelListener?.OnCancel(this);
        }

        /// <summary>
        /// The texts of the dialog's buttons, in order.
        /// </summary>
        public virtual IReadOnlyList<string> Buttons => Array.Empty<string>();

        internal virtual void Press(int index)
        {
        }
    }

    /// <summary>
    /// A dialog with a message and up to two buttons, built by AlertDialog.Builder.
    /// </summary>
    public class AlertDialog : Dialog
    {
        public const int ThemeDeviceDefaultDark = 4;

        private readonly List<(string Text, EventHandler<DialogClickEventArgs> Handler, int Which)> _buttons =
            new List<(string, EventHandler<DialogClickEventArgs>, int)>();

        protected AlertDialog(Context context) : base(context)
        {
        }

        public string Message { get; private set; }

        public void SetMessage(string message)
        {
            Message = message;
        }

        public override IReadOnlyList<string> Buttons => _buttons.ConvertAll(b => b.Text);

        internal override void Press(int index)
        {
            var button = _buttons[index];
            Dismiss();
            button.Handler?.Invoke(this, new DialogClickEventArgs(button.Which));
        }

        public class Builder
        {
            private readonly AlertDialog _dialog;

            public Builder(Context context)
            {
                _dialog = new AlertDialog(context);
            }

            public Builder SetTitle(string title)
            {
                _dialog.SetTitle(title);
                return this;
            }

            public Builder SetMessage(string message)
            {
                _dialog.SetMessage(message);
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                _dialog.SetCancelable(cancelable);
                return this;
            }

            public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener listener)
            {
                _dialog.SetOnCancelListener(listener);
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog._buttons.Insert(0, (text, handler, DialogClickEventArgs.ButtonPositive));
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog._buttons.Add((text, handler, DialogClickEventArgs.ButtonNegative));
                return this;
            }

            public AlertDialog Show()
            {
                _dialog.Show();
                return _dialog;
            }
        }
    }

    /// <summary>
    /// A dialog with a message and no buttons, shown while work goes on.
    /// </summary>
    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context, int theme) : base(context)
        {
        }
    }
}
