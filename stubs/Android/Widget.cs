// Stand-in for the Android framework (the phone): widgets, adapters, toasts and the web view. They
// keep what they show; the phone's console prints it and taps call their handlers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Android widgets as objects that keep what they would show: text, checked states and picker
    /// values live in properties. Adapter views rebuild one row per item whenever their adapter
    /// reports a change. Toasts hand their text to the phone. The web view reads asset pages from
    /// the app's folder and gives their plain text.
    /// </summary>
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class TextView : View
    {
        private string _text = "";

        public TextView(Context context) : base(context)
        {
        }

        public string Text
        {
            get => _text;
            set => _text = value ?? "";
        }

        public PaintFlags PaintFlags { get; set; }
        public GravityFlags Gravity { get; set; }
        public Typeface Typeface { get; set; }
        public float TextSize { get; private set; }
        public Color TextColor { get; private set; }

        public void SetTextSize(ComplexUnitType unit, float size)
        {
            TextSize = TypedValue.ApplyDimension(unit, size, Resources.DisplayMetrics);
        }

        public void SetTextColor(Color color)
        {
            TextColor = color;
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    /// <summary>
    /// A button with a checked state that a tap toggles.
    /// </summary>
    public class CompoundButton : Button
    {
        private bool _checked;

        public CompoundButton(Context context) : base(context)
        {
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked != value)
                {
                    _checked = value;
                    CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                }
            }
        }

        /// <summary>
        /// Always returns true here. Android's CompoundButton toggles the same way but returns
        /// whether a click handler ran.
        /// </summary>
        public override bool PerformClick()
        {
            Checked = !Checked;
            base.PerformClick();
            return true;
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }
    }

    public class ToggleButton : CompoundButton
    {
        public ToggleButton(Context context) : base(context)
        {
        }

        /// <summary>
        /// Setting these does not change Text here; Android shows TextOn or TextOff as the checked
        /// state changes.
        /// </summary>
        public string TextOn { get; set; }
        public string TextOff { get; set; }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        /// <summary>
        /// The drawable set by SetImageResource (0 when none).
        /// </summary>
        public int ImageResource { get; private set; }

        public void SetImageResource(int resId)
        {
            ImageResource = resId;
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context)
        {
        }
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public Orientation Orientation { get; set; }
        public GravityFlags Gravity { get; private set; }

        public void SetGravity(GravityFlags gravity)
        {
            Gravity = gravity;
        }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float weight) : base(width, height)
            {
                Weight = weight;
            }

            public float Weight { get; }
        }
    }

    public class NumberPicker : LinearLayout
    {
        private int _value;

        public NumberPicker(Context context) : base(context)
        {
        }

        /// <summary>
        /// Changing the bounds leaves Value as it is here, whereas Android moves the value into the
        /// new range. Value is also clamped when WrapSelectorWheel is set, where Android wraps it.
        /// </summary>
        public int MinValue { get; set; }
        public int MaxValue { get; set; }
        public bool WrapSelectorWheel { get; set; }

        /// <summary>
        /// Kept between MinValue and MaxValue.
        /// </summary>
        public int Value
        {
            get => _value;
            set => _value = Math.Max(MinValue, Math.Min(MaxValue, value));
        }
    }

    /// <summary>
    /// Base of the adapters: it hands out one row view per item and tells its views of changes.
    /// </summary>
    public abstract class BaseAdapter : Java.Lang.Object
    {
        internal event Action Changed;

        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        internal abstract object ItemAt(int position);

        public void NotifyDataSetChanged()
        {
            Changed?.Invoke();
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }

        internal override object ItemAt(int position) => this[position];
    }

    /// <summary>
    /// Shows each item's ToString in the TextView that the given layout is.
    /// </summary>
    public class ArrayAdapter<T> : BaseAdapter<T>
    {
        private readonly Context _context;
        private readonly int _resource;
        private readonly IList<T> _objects;

        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
        {
            _context = context;
            _resource = textViewResourceId;
            _objects = objects;
        }

        public int DropDownViewResource { get; private set; }
        public override int Count => _objects.Count;
        public override T this[int position] => _objects[position];

        public override long GetItemId(int position) => position;

        public void SetDropDownViewResource(int resource)
        {
            DropDownViewResource = resource;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? new LayoutInflater(_context).Inflate(_resource, null);
            if (!(view is TextView text))
            {
                throw new InvalidOperationException("ArrayAdapter requires the resource ID to be a TextView");
            }
            text.Text = _objects[position]?.ToString();
            return view;
        }
    }

    /// <summary>
    /// A view over an adapter. Its children are the rows, one per item, rebuilt whenever the adapter
    /// changes (the previous row at the same place is handed back for reuse).
    /// </summary>
    public abstract class AdapterView : ViewGroup
    {
        private BaseAdapter _adapter;

        protected AdapterView(Context context) : base(context)
        {
            SelectedItemPosition = -1;
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public int SelectedItemPosition { get; private set; }
        /// <summary>
        /// Always 0 here, since a row is built for every item; Android builds only the rows on
        /// screen.
        /// </summary>
        public int FirstVisiblePosition => 0;
        public object SelectedItem => SelectedItemPosition >= 0 ? _adapter?.ItemAt(SelectedItemPosition) : null;

        public BaseAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null)
                {
                    _adapter.Changed -= BuildRows;
                }
                _adapter = value;
                RemoveAllViews();
                SelectedItemPosition = -1;
                if (_adapter != null)
                {
                    _adapter.Changed += BuildRows;
                }
                BuildRows();
            }
        }

        /// <summary>
        /// A position outside the items leaves the selection as it was.
        /// </summary>
        public void SetSelection(int position)
        {
            if (_adapter != null && position >= 0 && position < _adapter.Count)
            {
                SelectedItemPosition = position;
            }
        }

        /// <summary>
        /// Calls the item-click handlers for a row, as a tap on it does.
        /// </summary>
        public bool PerformItemClick(int position)
        {
            var click = ItemClick;
            click?.Invoke(this, new ItemClickEventArgs(this, GetChildAt(position), position, _adapter.GetItemId(position)));
            return click != null;
        }

        internal virtual int DefaultSelection => -1;

        private void BuildRows()
        {
            var old = new List<View>();
            for (var i = 0; i < ChildCount; i++)
            {
                old.Add(GetChildAt(i));
            }
            RemoveAllViews();
            var count = _adapter?.Count ?? 0;
            for (var i = 0; i < count; i++)
            {
                AddView(_adapter.GetView(i, i < old.Count ? old[i] : null, this));
            }
            if (SelectedItemPosition >= count || SelectedItemPosition < 0)
            {
                SelectedItemPosition = count > 0 ? DefaultSelection : -1;
            }
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class AdapterContextMenuInfo : IContextMenuContextMenuInfo
        {
            public AdapterContextMenuInfo(View targetView, int position, long id)
            {
                TargetView = targetView;
                Position = position;
                Id = id;
            }

            public View TargetView { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Scrolls to a row; every row is on the phone's screen, so nothing moves.
        /// </summary>
        public void SetSelectionFromTop(int position, int y)
        {
        }
    }

    /// <summary>
    /// A drop-down of items; the first is chosen as soon as there are any.
    /// </summary>
    public class Spinner : AdapterView
    {
        public Spinner(Context context) : base(context)
        {
        }

        internal override int DefaultSelection => 0;
    }

    /// <summary>
    /// A short message; the phone keeps the last one shown.
    /// </summary>
    public class Toast
    {
        private readonly string _text;

        private Toast(string text)
        {
            _text = text;
        }

        /// <summary>
        /// The duration is ignored; the text goes to the phone only when Show is called.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        public void Show()
        {
            Phone.Current.ShowToast(_text);
        }
    }
}

namespace Android.Webkit
{
    public class WebSettings
    {
        /// <summary>
        /// Only stored; no script runs here.
        /// </summary>
        public bool JavaScriptEnabled { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            return false;
        }
    }

    /// <summary>
    /// Keeps what it loaded: the address and the page. Pages under file:///android_asset/ are read
    /// from the app's Assets folder; Text gives the page's plain text from the anchored section on.
    /// </summary>
    public class WebView : View
    {
        private const string AssetRoot = "file:///android_asset/";

        public WebView(Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();
        public WebViewClient Client { get; private set; }
        public string Url { get; private set; }
        public string Html { get; private set; }

        public void SetWebViewClient(WebViewClient client)
        {
            Client = client;
        }

        public void LoadUrl(string url)
        {
            Url = url;
            var path = url.Split('#')[0];
            Html = null;
            // Only asset pages get content; any other address leaves Html null, where Android
            // would fetch the page.
            if (path.StartsWith(AssetRoot))
            {
                var file = System.IO.Path.Combine(Phone.Current.App.Folder, "Assets", path.Substring(AssetRoot.Length));
                Html = File.Exists(file) ? File.ReadAllText(file) : null;
            }
        }

        /// <summary>
        /// The MIME type, encoding and history address are ignored here; Android uses the MIME type
        /// and encoding to read the data.
        /// </summary>
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Url = baseUrl;
            Html = data;
        }

        /// <summary>
        /// Follows a link in the page, asking the client first as a tap on a link does.
        /// </summary>
        public void FollowLink(string url)
        {
            if (Client == null || !Client.ShouldOverrideUrlLoading(this, url))
            {
                LoadUrl(url);
            }
        }

        public string Text
        {
            get
            {
                if (Html == null)
                {
                    return "";
                }
                var html = Html;
                var hash = Url?.IndexOf('#') ?? -1;
                if (hash >= 0)
                {
                    var at = html.IndexOf("id=\"" + Url.Substring(hash + 1) + "\"", StringComparison.Ordinal);
                    html = at >= 0 ? html.Substring(html.LastIndexOf('<', at)) : html;
                }
                var text = Regex.Replace(Regex.Replace(html, "\\s+", " "), "<br ?/?>|</(p|h[1-6]|li|div)>", "\n");
                text = Regex.Replace(text, "<[^>]*>", "");
                return Regex.Replace(System.Net.WebUtility.HtmlDecode(text), "\\s*\n\\s*", "\n").Trim();
            }
        }
    }
}
