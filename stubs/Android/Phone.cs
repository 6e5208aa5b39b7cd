// Stand-in for the phone itself: it boots with a home folder, runs the app's activities on one UI
// thread with a back stack, keeps the app's files, preferences, dialogs and toasts, and takes taps
// and typing from a host (a test, or PhoneConsole for a person).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android
{
    /// <summary>
    /// The phone. One runs at a time (Phone.Current). Its home folder holds the app's data: files/
    /// (the app's documents folder), shared_prefs/ and sdcard/ (external storage).
    /// </summary>
    public sealed class Phone : IDisposable
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _uiThread;
        private readonly object _gate = new object();
        private readonly List<Activity> _stack = new List<Activity>();
        private readonly List<Dialog> _dialogs = new List<Dialog>();
        private readonly Dictionary<string, SharedPreferences> _preferences = new Dictionary<string, SharedPreferences>();
        private int _pending;
        private Menu _menu;
        private View _menuView;

        /// <summary>
        /// Boots the phone for an app. The app's documents folder (SpecialFolder.MyDocuments, read
        /// from XDG_DOCUMENTS_DIR here) becomes home/files, as on the phone.
        /// </summary>
        public Phone(string home, Assembly app)
        {
            Home = Path.GetFullPath(home);
            ExternalStorage = Path.Combine(Home, "sdcard");
            Directory.CreateDirectory(Path.Combine(Home, "files"));
            Directory.CreateDirectory(Path.Combine(Home, "shared_prefs"));
            Directory.CreateDirectory(ExternalStorage);
            System.Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Path.Combine(Home, "files"));
            Current?.Dispose();
            Current = this;
            App = new AppPackage(app);
            Display = new Display();
            Resources = new Resources(new DisplayMetrics { Density = 2f, ScaledDensity = 2f, Xdpi = 320f, Ydpi = 320f, WidthPixels = 720, HeightPixels = 1280 });
            PackageManager = new PackageManager();
            Application.Context = new ApplicationContext();
            _uiThread = new Thread(Loop) { IsBackground = true, Name = "UI thread" };
            _uiThread.Start();
        }

        public static Phone Current { get; private set; }

        public string Home { get; }
        public string ExternalStorage { get; }
        public AppPackage App { get; }
        public Display Display { get; }
        public Resources Resources { get; }
        public PackageManager PackageManager { get; }
        public bool IsUiThread => Thread.CurrentThread == _uiThread;

        /// <summary>
        /// Goes up whenever what the screen shows changes: the top activity, a dialog, a menu or a
        /// toast.
        /// </summary>
        public int Version { get; private set; }

        /// <summary>
        /// The first exception that escaped the app on the UI thread (the app would have crashed).
        /// </summary>
        public Exception Crash { get; private set; }

        public string LastToast { get; private set; }

        /// <summary>
        /// How many toasts were shown so far.
        /// </summary>
        public int ToastCount { get; private set; }

        /// <summary>
        /// The last intent no activity of the app took (it would leave the app, e.g. to share).
        /// </summary>
        public Intent LastSentIntent { get; private set; }

        public IReadOnlyList<Activity> Activities
        {
            get
            {
                lock (_gate)
                {
                    return _stack.ToList();
                }
            }
        }

        public Activity TopActivity => Activities.LastOrDefault();

        /// <summary>
        /// The dialog in front, or null.
        /// </summary>
        public Dialog OpenDialog
        {
            get
            {
                lock (_gate)
                {
                    return _dialogs.LastOrDefault();
                }
            }
        }

        /// <summary>
        /// The titles of the open context menu's items (empty when none is open).
        /// </summary>
        public IReadOnlyList<string> MenuItems => _menu?.Items.Select(i => i.Title).ToList() ?? new List<string>();

        public string MenuTitle => _menu?.HeaderTitle;

        /// <summary>
        /// Starts the app as the launcher does: the manifest's MAIN activity, or, given a file, the
        /// activity that views it (a VIEW intent with a file:// URI).
        /// </summary>
        public void Launch(string openFile = null)
        {
            var intent = openFile == null
                ? new Intent(Intent.ActionMain)
                : new Intent(Intent.ActionView) { Data = Android.Net.Uri.Parse("file://" + Path.GetFullPath(openFile)) };
            intent.AddFlags(ActivityFlags.NewTask);
            intent.Component = App.Resolve(intent) ?? throw new InvalidOperationException("No activity in the manifest for " + intent);
            Post(() => StartNow(intent, null, -1));
        }

        public void Click(string idName) => Click(Find(idName));

        /// <summary>
        /// A tap on a view of the front window (a dialog is in front of its activity).
        /// </summary>
        public void Click(View view)
        {
            Invoke(() =>
            {
                CheckReachable(view);
                view.PerformClick();
            });
        }

        public void Type(string idName, string text) => Type(Find(idName), text);

        public void Type(View view, string text)
        {
            Invoke(() =>
            {
                CheckReachable(view);
                if (view is NumberPicker picker)
                {
                    picker.Value = int.Parse(text);
                }
                else
                {
                    ((EditText)view).Text = text;
                }
            });
        }

        /// <summary>
        /// A finger put down on a view at (x, y), in the view's pixels, and lifted there: the
        /// view's OnTouchEvent gets Down, then Up, on the UI thread.
        /// </summary>
        public void Touch(View view, float x, float y)
        {
            Invoke(() =>
            {
                CheckReachable(view);
                view.OnTouchEvent(new MotionEvent(MotionEventActions.Down, x, y));
                view.OnTouchEvent(new MotionEvent(MotionEventActions.Up, x, y));
            });
        }

        public void Check(string idName, bool on) => Check((CompoundButton)Find(idName), on);

        public void Check(CompoundButton view, bool on)
        {
            if (Invoke(() => view.Checked) != on)
            {
                Click(view);
            }
        }

        /// <summary>
        /// Chooses item N (from 0) of a spinner, or taps row N of a list.
        /// </summary>
        public void Choose(string idName, int position) => Choose((AdapterView)Find(idName), position);

        public void Choose(AdapterView view, int position)
        {
            Invoke(() =>
            {
                CheckReachable(view);
                CheckRow(view, position);
                if (view is Spinner)
                {
                    view.SetSelection(position);
                }
                else
                {
                    view.PerformItemClick(position);
                }
            });
        }

        /// <summary>
        /// Long-presses row N of a list: if the activity registered the list for a context menu, the
        /// menu opens.
        /// </summary>
        public void LongPress(string idName, int position) => LongPress((AdapterView)Find(idName), position);

        public void LongPress(AdapterView view, int position)
        {
            Invoke(() =>
            {
                CheckReachable(view);
                CheckRow(view, position);
                var activity = TopActivity;
                if (!activity.HasContextMenu(view))
                {
                    return;
                }
                var menu = new Menu { Info = new AdapterView.AdapterContextMenuInfo(view.GetChildAt(position), position, view.Adapter.GetItemId(position)) };
                activity.OnCreateContextMenu(menu, view, menu.Info);
                if (menu.Items.Count > 0)
                {
                    _menu = menu;
                    _menuView = view;
                    Changed();
                }
            });
        }

        /// <summary>
        /// Picks an item of the open context menu by its title.
        /// </summary>
        public void PickMenuItem(string title)
        {
            Invoke(() =>
            {
                var item = _menu?.Items.FirstOrDefault(i => string.Equals(i.Title, title, StringComparison.OrdinalIgnoreCase))
                           ?? throw new InvalidOperationException("No menu item " + title);
                _menu = null;
                Changed();
                TopActivity.OnContextItemSelected(item);
            });
        }

        /// <summary>
        /// Presses a button of the dialog in front by its text.
        /// </summary>
        public void PressDialogButton(string text)
        {
            Invoke(() =>
            {
                var dialog = OpenDialog ?? throw new InvalidOperationException("No dialog is open");
                var index = dialog.Buttons.ToList().FindIndex(b => string.Equals(b, text, StringComparison.OrdinalIgnoreCase));
                if (index < 0)
                {
                    throw new InvalidOperationException("The dialog has no button " + text);
                }
                dialog.Press(index);
            });
        }

        /// <summary>
        /// The back key: it closes a menu, cancels a cancelable dialog, or goes to the activity.
        /// </summary>
        public void Back()
        {
            Invoke(() =>
            {
                var dialog = OpenDialog;
                if (_menu != null)
                {
                    _menu = null;
                    Changed();
                }
                else if (dialog != null)
                {
                    if (dialog.Cancelable)
                    {
                        dialog.Cancel();
                    }
                }
                else
                {
                    TopActivity?.OnBackPressed();
                }
            });
        }

        /// <summary>
        /// Turns the phone. An activity that handles orientation changes is told; the others are
        /// kept as they are (the app's are fixed to portrait).
        /// </summary>
        public void Rotate()
        {
            Invoke(() =>
            {
                var landscape = Display.Rotation == SurfaceOrientation.Rotation0;
                Display.Rotation = landscape ? SurfaceOrientation.Rotation90 : SurfaceOrientation.Rotation0;
                var metrics = Resources.DisplayMetrics;
                (metrics.WidthPixels, metrics.HeightPixels) = (metrics.HeightPixels, metrics.WidthPixels);
                var top = TopActivity;
                var attribute = top?.GetType().GetCustomAttribute<ActivityAttribute>();
                if (attribute != null && attribute.ConfigurationChanges.HasFlag(ConfigChanges.Orientation))
                {
                    top.OnConfigurationChanged(new Configuration { Orientation = landscape ? Content.Res.Orientation.Landscape : Content.Res.Orientation.Portrait });
                }
            });
        }

        /// <summary>
        /// The first visible view with this id name in the front window (rows of lists included).
        /// </summary>
        public View Find(string idName)
        {
            var id = idName == "text1" ? Android.Resource.Id.Text1 : App.Id("Id", idName);
            return Invoke(() => Visible(FrontWindow()).FirstOrDefault(v => v.Id == id && id != 0))
                   ?? throw new InvalidOperationException("No view " + idName + " on the screen");
        }

        public T Find<T>(string idName) where T : View => (T)Find(idName);

        /// <summary>
        /// Runs a function on the UI thread and returns its result; an exception it throws is
        /// thrown here too.
        /// </summary>
        public T Invoke<T>(Func<T> func)
        {
            if (IsUiThread)
            {
                return func();
            }
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        result = func();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
            if (error != null)
            {
                throw error is TargetInvocationException t ? t.InnerException : error;
            }
            return result;
        }

        public void Invoke(Action action) => Invoke(() =>
        {
            action();
            return true;
        });

        /// <summary>
        /// Waits until the UI thread has nothing left to do. Throws if the app crashed.
        /// </summary>
        public void WaitIdle(int timeoutMs = 10000)
        {
            WaitFor(() => Volatile.Read(ref _pending) == 0, timeoutMs, "the UI thread to be idle");
        }

        /// <summary>
        /// Waits until a condition (checked on the UI thread) holds, e.g. after background work.
        /// Throws if the app crashed or the time runs out.
        /// </summary>
        public void WaitUntil(Func<bool> condition, int timeoutMs = 10000)
        {
            WaitFor(() => Invoke(condition), timeoutMs, "the condition");
            WaitIdle(timeoutMs);
        }

        private void WaitFor(Func<bool> condition, int timeoutMs, string what)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (true)
            {
                if (Crash != null)
                {
                    throw new InvalidOperationException("The app crashed", Crash);
                }
                if (condition())
                {
                    Thread.Sleep(20);
                    if (condition())
                    {
                        return;
                    }
                }
                if (DateTime.UtcNow > end)
                {
                    throw new TimeoutException("Timed out waiting for " + what);
                }
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Records an exception that escaped the app on one of the phone's own threads.
        /// </summary>
        public void ReportCrash(Exception e)
        {
            Crash ??= e;
            Changed();
        }

        /// <summary>
        /// Switches the phone off: the app's activities are closed, then the UI thread stops.
        /// </summary>
        public void Dispose()
        {
            if (_queue.IsAddingCompleted)
            {
                return;
            }
            try
            {
                Invoke(() => Activities.Reverse().ToList().ForEach(Close));
            }
            catch (Exception e)
            {
                ReportCrash(e);
            }
            _queue.CompleteAdding();
            if (Current == this)
            {
                Current = null;
            }
        }

        internal void Post(Action action)
        {
            Interlocked.Increment(ref _pending);
            try
            {
                _queue.Add(action);
            }
            catch (InvalidOperationException)
            {
                // Switched off: the work is dropped.
                Interlocked.Decrement(ref _pending);
            }
        }

        internal void StartNow(Intent intent, Activity caller, int requestCode)
        {
            var type = intent.Component ?? App.Resolve(intent);
            if (type == null)
            {
                LastSentIntent = intent;
                Changed();
                return;
            }
            if (intent.Flags.HasFlag(ActivityFlags.ClearTask | ActivityFlags.NewTask))
            {
                foreach (var old in Activities.AsEnumerable().Reverse())
                {
                    Close(old);
                }
            }
            var top = TopActivity;
            if (top != null && top.IsResumed)
            {
                Pause(top);
            }
            Activity activity;
            try
            {
                activity = (Activity)Activator.CreateInstance(type);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
            activity.Intent = intent;
            activity.Caller = requestCode >= 0 ? caller : null;
            activity.RequestCode = requestCode;
            lock (_gate)
            {
                _stack.Add(activity);
            }
            Changed();
            activity.PerformCreate();
            if (!activity.IsFinishing && activity == TopActivity)
            {
                Resume(activity);
            }
        }

        internal void FinishNow(Activity activity)
        {
            if (!Activities.Contains(activity))
            {
                return;
            }
            var wasTop = activity == TopActivity;
            if (activity.IsResumed)
            {
                Pause(activity);
            }
            lock (_gate)
            {
                _stack.Remove(activity);
            }
            Changed();
            if (activity.Caller != null && Activities.Contains(activity.Caller))
            {
                activity.Caller.PerformActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
            }
            var top = TopActivity;
            if (wasTop && top != null && !top.IsResumed && !top.IsFinishing)
            {
                Resume(top);
            }
            Destroy(activity);
        }

        internal void ShowDialog(Dialog dialog)
        {
            lock (_gate)
            {
                _dialogs.Remove(dialog);
                _dialogs.Add(dialog);
            }
            Changed();
        }

        internal void DismissDialog(Dialog dialog)
        {
            lock (_gate)
            {
                _dialogs.Remove(dialog);
            }
            Changed();
        }

        internal void ShowToast(string text)
        {
            LastToast = text;
            ToastCount++;
            Changed();
        }

        internal ISharedPreferences GetSharedPreferences(string name)
        {
            lock (_preferences)
            {
                if (!_preferences.TryGetValue(name, out var preferences))
                {
                    preferences = new SharedPreferences(Path.Combine(Home, "shared_prefs", name + ".json"));
                    _preferences[name] = preferences;
                }
                return preferences;
            }
        }

        /// <summary>
        /// The root of the window in front: the dialog's content, else the top activity's.
        /// </summary>
        internal View FrontWindow()
        {
            var dialog = OpenDialog;
            return dialog != null ? dialog.ContentView : TopActivity?.ContentView;
        }

        /// <summary>
        /// The shown views of a tree, depth first.
        /// </summary>
        internal static IEnumerable<View> Visible(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
            {
                yield break;
            }
            yield return view;
            if (view is ViewGroup group)
            {
                for (var i = 0; i < group.ChildCount; i++)
                {
                    foreach (var child in Visible(group.GetChildAt(i)))
                    {
                        yield return child;
                    }
                }
            }
        }

        private void CheckReachable(View view)
        {
            if (_menu != null || !Visible(FrontWindow()).Contains(view))
            {
                throw new InvalidOperationException("The view is not on the screen in front");
            }
        }

        private static void CheckRow(AdapterView view, int position)
        {
            if (position < 0 || position >= (view.Adapter?.Count ?? 0))
            {
                throw new InvalidOperationException("No item " + position);
            }
        }

        private void Pause(Activity activity)
        {
            activity.IsResumed = false;
            activity.PerformPause();
        }

        private void Resume(Activity activity)
        {
            activity.IsResumed = true;
            activity.PerformResume();
            if (!activity.IsAttached && activity.ContentView != null)
            {
                activity.IsAttached = true;
                activity.ContentView.AttachToWindow();
            }
        }

        private void Close(Activity activity)
        {
            if (activity.IsResumed)
            {
                Pause(activity);
            }
            lock (_gate)
            {
                _stack.Remove(activity);
            }
            Destroy(activity);
        }

        private void Destroy(Activity activity)
        {
            if (activity.IsDestroyed)
            {
                return;
            }
            activity.IsDestroyed = true;
            if (activity.IsAttached)
            {
                activity.ContentView?.DetachFromWindow();
            }
            lock (_gate)
            {
                _dialogs.RemoveAll(d => d.Context == activity);
            }
            if (_menuView != null && activity.HasContextMenu(_menuView))
            {
                _menu = null;
            }
            Changed();
            activity.PerformDestroy();
        }

        private void Changed()
        {
            Version++;
        }

        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext(this));
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    ReportCrash(e);
                }
                finally
                {
                    Interlocked.Decrement(ref _pending);
                }
            }
        }

        /// <summary>
        /// Awaits in the app's UI code continue on the UI thread, as on the phone.
        /// </summary>
        private sealed class UiContext : SynchronizationContext
        {
            private readonly Phone _phone;

            public UiContext(Phone phone)
            {
                _phone = phone;
            }

            public override void Post(SendOrPostCallback d, object state) => _phone.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => _phone.Invoke(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>
        /// Preferences kept in a JSON file, written on each Commit.
        /// </summary>
        private sealed class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
        {
            private readonly string _file;
            private readonly Values _values;

            public SharedPreferences(string file)
            {
                _file = file;
                _values = File.Exists(file) ? JsonSerializer.Deserialize<Values>(File.ReadAllText(file)) : new Values();
            }

            public ISharedPreferencesEditor Edit() => this;

            public string GetString(string key, string defValue)
            {
                lock (_values)
                {
                    return _values.Strings.TryGetValue(key, out var value) ? value : defValue;
                }
            }

            public int GetInt(string key, int defValue)
            {
                lock (_values)
                {
                    return _values.Ints.TryGetValue(key, out var value) ? value : defValue;
                }
            }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                lock (_values)
                {
                    if (value == null)
                    {
                        _values.Strings.Remove(key);
                    }
                    else
                    {
                        _values.Strings[key] = value;
                    }
                }
                return this;
            }

            public ISharedPreferencesEditor PutInt(string key, int value)
            {
                lock (_values)
                {
                    _values.Ints[key] = value;
                }
                return this;
            }

            public bool Commit()
            {
                lock (_values)
                {
                    File.WriteAllText(_file, JsonSerializer.Serialize(_values));
                }
                return true;
            }

            public sealed class Values
            {
                public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
                public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            }
        }
    }
}
