// Stand-in for the Android framework (the phone): the installed app as the phone sees it: its
// manifest, its resource ids (the app's Resource class), its resource files and its layouts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android
{
    /// <summary>
    /// The app's assembly with the files copied beside it: AndroidManifest.xml, Resources/ and
    /// Assets/. Resource ids come from the nested classes (Id, Layout, Drawable, ...) of the class
    /// named Resource in the app's assembly.
    /// </summary>
    public sealed class AppPackage
    {
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        private readonly Dictionary<string, Dictionary<string, int>> _ids = new Dictionary<string, Dictionary<string, int>>();
        private readonly Dictionary<string, Dictionary<int, string>> _names = new Dictionary<string, Dictionary<int, string>>();
        private readonly XDocument _manifest;

        public AppPackage(Assembly assembly)
        {
            Assembly = assembly;
            Folder = Path.GetDirectoryName(assembly.Location);
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            var resource = types.First(t => t.Name == "Resource" && t.GetNestedType("Id") != null);
            foreach (var kind in resource.GetNestedTypes())
            {
                var fields = kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)).ToList();
                _ids[kind.Name] = fields.ToDictionary(f => f.Name, f => (int)f.GetValue(null));
                _names[kind.Name] = new Dictionary<int, string>();
                fields.ForEach(f => _names[kind.Name][(int)f.GetValue(null)] = f.Name);
            }
            _manifest = XDocument.Load(Path.Combine(Folder, "AndroidManifest.xml"));
            PackageName = (string)_manifest.Root.Attribute("package");
            VersionName = (string)_manifest.Root.Attribute(AndroidNs + "versionName");
        }

        public Assembly Assembly { get; }
        public string Folder { get; }
        public string PackageName { get; }
        public string VersionName { get; }

        /// <summary>
        /// A resource's name from its id, e.g. ("Id", 2131361792) gives "footer"; null if unknown.
        /// </summary>
        public string Name(string kind, int id)
        {
            if (kind == "Id" && id == Android.Resource.Id.Text1)
            {
                return "text1";
            }
            return _names.TryGetValue(kind, out var names) && names.TryGetValue(id, out var name) ? name : null;
        }

        /// <summary>
        /// A resource's id from its name; 0 if unknown.
        /// </summary>
        public int Id(string kind, string name)
        {
            return _ids.TryGetValue(kind, out var ids) && ids.TryGetValue(name, out var id) ? id : 0;
        }

        /// <summary>
        /// The file of a resource, e.g. ("Drawable", "drawable", id) gives Resources/drawable/NAME.png;
        /// null if the app has no such resource.
        /// </summary>
        public string ResourceFile(string kind, string folder, int id)
        {
            var name = Name(kind, id);
            var dir = Path.Combine(Folder, "Resources", folder);
            if (name == null || !Directory.Exists(dir))
            {
                return null;
            }
            return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
        }

        /// <summary>
        /// The activity class that the manifest names for an intent: MAIN gives the launcher; VIEW
        /// gives the one whose filter takes the data's scheme and path.
        /// </summary>
        public Type Resolve(Intent intent)
        {
            foreach (var activity in _manifest.Descendants("activity"))
            {
                foreach (var filter in activity.Elements("intent-filter"))
                {
                    var actions = filter.Elements("action").Select(a => (string)a.Attribute(AndroidNs + "name"));
                    var data = filter.Elements("data").ToList();
                    // Only the filter's actions and data are checked here, not its categories,
                    // unlike Android's intent resolution, which also matches the intent's
                    // categories against the filter.
                    if (!actions.Contains(intent.Action))
                    {
                        continue;
                    }
                    if (data.Count > 0 && !data.Any(d => Matches(d, intent.Data)))
                    {
                        continue;
                    }
                    return Assembly.GetType((string)activity.Attribute(AndroidNs + "name"), true);
                }
            }
            return null;
        }

        private static bool Matches(XElement data, Android.Net.Uri uri)
        {
            if (uri == null || (string)data.Attribute(AndroidNs + "scheme") != uri.Scheme)
            {
                return false;
            }
            var pattern = (string)data.Attribute(AndroidNs + "pathPattern");
            // The pathPattern is used as a .NET regular expression here, unlike Android, where it
            // is a simple pattern whose only wildcards are . and *.
            return pattern == null || Regex.IsMatch(uri.Path, "^" + pattern.Replace("\\\\", "\\") + "$");
        }

        /// <summary>
        /// Builds a layout's views: the app's from Resources/layout/NAME.xml, the framework's
        /// item layouts (a TextView with id text1) in code.
        /// </summary>
        public View Inflate(int layoutId, Context context)
        {
            if (layoutId == Android.Resource.Layout.SimpleSpinnerItem || layoutId == Android.Resource.Layout.SimpleSpinnerDropDownItem
                || layoutId == Android.Resource.Layout.SelectDialogSingleChoice)
            {
                return new TextView(context) { Id = Android.Resource.Id.Text1 };
            }
            var file = ResourceFile("Layout", "layout", layoutId) ?? throw new Content.Res.Resources.NotFoundException(layoutId);
            return Build(XDocument.Load(file).Root, context);
        }

        private View Build(XElement element, Context context)
        {
            var name = element.Name.LocalName;
            var type = name.Contains('.')
                ? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
                : new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." }.Select(n => typeof(View).Assembly.GetType(n + name)).FirstOrDefault(t => t != null);
            if (type == null)
            {
                // An unknown tag throws InvalidOperationException in this stub, unlike Android's
                // LayoutInflater, which throws InflateException.
                throw new InvalidOperationException("Unknown view type in layout: " + name);
            }
            var view = (View)Activator.CreateInstance(type, context);
            foreach (var attribute in element.Attributes().Where(a => a.Name.Namespace == AndroidNs))
            {
                Apply(view, attribute.Name.LocalName, attribute.Value);
            }
            foreach (var child in element.Elements())
            {
                ((ViewGroup)view).AddView(Build(child, context));
            }
            return view;
        }

        private void Apply(View view, string attribute, string value)
        {
            // Only the attributes listed below take effect in this stub, unlike Android's
            // inflater, which applies every attribute the view supports. Any other visibility
            // value than gone or invisible gives Visible here.
            switch (attribute)
            {
                case "id":
                    // Every @android:id/ reference becomes text1 here, whereas Android gives each
                    // framework id its own value.
                    view.Id = value.StartsWith("@android:id/") ? Android.Resource.Id.Text1 : Reference("Id", value);
                    break;
                case "text" when view is TextView text:
                    text.Text = value;
                    break;
                case "checked" when view is CompoundButton button:
                    button.Checked = value == "true";
                    break;
                case "visibility":
                    view.Visibility = value == "gone" ? ViewStates.Gone : value == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
                    break;
                case "src" when view is ImageView image:
                    image.SetImageResource(Reference("Drawable", value));
                    break;
                case "background" when value.StartsWith("@drawable/"):
                    view.SetBackgroundResource(Reference("Drawable", value));
                    break;
                case "orientation" when view is LinearLayout linear:
                    linear.Orientation = value == "vertical" ? Widget.Orientation.Vertical : Widget.Orientation.Horizontal;
                    break;
            }
        }

        private int Reference(string kind, string value)
        {
            var name = value.Substring(value.IndexOf('/') + 1);
            var id = Id(kind, name);
            return id != 0 ? id : throw new InvalidOperationException("The app's Resource." + kind + " has no " + name);
        }
    }
}
