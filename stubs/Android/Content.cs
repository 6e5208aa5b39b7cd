// Stand-in for the Android framework (the phone): contexts, intents, shared preferences, package
// info and resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;

namespace Android.Content
{
    /// <summary>
    /// Access to the phone's services for one activity or for the application.
    /// </summary>
    public class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";

        protected Context()
        {
        }

        public Res.Resources Resources => Phone.Current.Resources;
        public PM.PackageManager PackageManager => Phone.Current.PackageManager;
        public string PackageName => Phone.Current.App.PackageName;

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            // The mode argument is ignored in this stub, unlike Android, which checks it.
            return Phone.Current.GetSharedPreferences(name);
        }

        public object GetSystemService(string name)
        {
            // Only the layout inflater service is known here, and any other name gives null.
            // Android returns its system services, such as the clipboard or window service.
            return name == LayoutInflaterService ? new LayoutInflater(this) : null;
        }
    }

    /// <summary>
    /// The application's own context (Application.Context).
    /// </summary>
    internal sealed class ApplicationContext : Context
    {
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTask = 0x8000,
        NewTask = 0x10000000
    }

    public enum FileCreationMode
    {
        Private = 0
    }

    /// <summary>
    /// A request to start an activity (by its type or by an action) with extras both ways.
    /// </summary>
    public class Intent
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        private readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        /// <summary>
        /// The package context is ignored here. Android takes its package name to build the
        /// component.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }

        /// <summary>
        /// The activity class named by the intent, or null when the phone resolves the action.
        /// </summary>
        public Type Component { get; set; }

        public IReadOnlyDictionary<string, object> Extras => _extras;

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        /// <summary>
        /// Android clears any data already set when a type is set, and the reverse. This stub keeps
        /// Data and Type apart.
        /// </summary>
        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            _extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            _extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, IParcelable value)
        {
            _extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, Intent value)
        {
            _extras[name] = value;
            return this;
        }

        /// <summary>
        /// The default comes back when the extra is missing or is not an int.
        /// </summary>
        public int GetIntExtra(string name, int defaultValue)
        {
            return _extras.TryGetValue(name, out var value) && value is int i ? i : defaultValue;
        }

        public string GetStringExtra(string name)
        {
            return _extras.TryGetValue(name, out var value) ? value as string : null;
        }

        public static Intent CreateChooser(Intent target, string title)
        {
            return new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
        }

        public override string ToString()
        {
            var parts = new List<string> { Action ?? Component?.Name };
            if (Type != null)
            {
                parts.Add("type " + Type);
            }
            if (Data != null)
            {
                parts.Add("data " + Data);
            }
            parts.AddRange(_extras.Select(e => e.Key + "=" + e.Value));
            return string.Join(", ", parts);
        }
    }

    public interface ISharedPreferences
    {
        ISharedPreferencesEditor Edit();
        string GetString(string key, string defValue);
        int GetInt(string key, int defValue);
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutInt(string key, int value);
        bool Commit();
    }

    public interface IDialogInterface
    {
        void Dismiss();
        void Cancel();
    }

    public interface IDialogInterfaceOnCancelListener
    {
        void OnCancel(IDialogInterface dialog);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public const int ButtonPositive = -1;
        public const int ButtonNegative = -2;

        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }

    [Flags]
    public enum ConfigChanges
    {
        KeyboardHidden = 0x20,
        Orientation = 0x80,
        ScreenLayout = 0x100,
        ScreenSize = 0x400
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1
    }

    public class PackageInfo
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
    }

    /// <summary>
    /// Answers for the app's own package, from its manifest.
    /// </summary>
    public class PackageManager
    {
        internal PackageManager()
        {
        }

        /// <summary>
        /// Only the app's own package is known here, and any other name throws
        /// NameNotFoundException, where Android answers for every installed package. The flags are
        /// ignored, so no activity list is filled in, and only the name and version are set.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var app = Phone.Current.App;
            if (packageName != app.PackageName)
            {
                throw new NameNotFoundException(packageName);
            }
            return new PackageInfo { PackageName = app.PackageName, VersionName = app.VersionName };
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }
}

namespace Android.Content.Res
{
    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2
    }

    public class Configuration
    {
        public Orientation Orientation { get; set; }
    }

    /// <summary>
    /// The app's resources: raw files and drawables from the folders beside the app, and the
    /// screen's metrics.
    /// </summary>
    public class Resources
    {
        internal Resources(DisplayMetrics metrics)
        {
            DisplayMetrics = metrics;
        }

        public DisplayMetrics DisplayMetrics { get; }

        /// <summary>
        /// The screen's orientation, from its metrics.
        /// </summary>
        public Configuration Configuration => new Configuration { Orientation = DisplayMetrics.WidthPixels > DisplayMetrics.HeightPixels ? Orientation.Landscape : Orientation.Portrait };

        public Stream OpenRawResource(int id)
        {
            return File.OpenRead(Phone.Current.App.ResourceFile("Raw", "raw", id) ?? throw new NotFoundException(id));
        }

        public Drawable GetDrawable(int id)
        {
            var bitmap = BitmapFactory.DecodeResource(this, id) ?? throw new NotFoundException(id);
            return new BitmapDrawable(bitmap) { ResourceId = id };
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(int id) : base("Resource ID #0x" + id.ToString("x"))
            {
            }
        }
    }
}
