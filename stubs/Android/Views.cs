// Stand-in for the Android framework (the phone): views as a tree with properties, windows, menus,
// touch events and gestures. No layouting or drawing is done.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Views
{
    /// <summary>
    /// Android's view types as plain objects. Views form a tree through ViewGroup, and attaching a
    /// tree gives each view in it the whole display's size. Menus keep items in the order added.
    /// The gesture detector turns down, move and up events into scroll and tap callbacks.
    /// </summary>
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    [Flags]
    public enum SoftInput
    {
        StateHidden = 0x2,
        AdjustPan = 0x20
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 0x80
    }

    [Flags]
    public enum GravityFlags
    {
        Center = 0x11
    }

    public enum DescendantFocusability
    {
        BeforeDescendants,
        AfterDescendants,
        BlockDescendants
    }

    public enum SurfaceOrientation
    {
        Rotation0,
        Rotation90,
        Rotation180,
        Rotation270
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        PointerDown = 5,
        PointerUp = 6
    }

    /// <summary>
    /// One view of a screen: its id, tag, visibility, padding, background and click handlers.
    /// </summary>
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public Resources Resources => Context.Resources;
        public ViewGroup Parent { get; internal set; }
        public int Id { get; set; }
        public object Tag { get; set; }
        public ViewStates Visibility { get; set; }
        public int Top { get; internal set; }
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public Drawable Background { get; set; }
        public Color? BackgroundColor { get; private set; }

        /// <summary>
        /// The drawable set by SetBackgroundResource (0 when none).
        /// </summary>
        public int BackgroundResource { get; private set; }

        public event EventHandler Click;

        internal bool HasClickHandlers => Click != null;

        public virtual View FindViewById(int id)
        {
            return Id == id ? this : null;
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindViewById(id);
        }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public void SetBackgroundResource(int resid)
        {
            BackgroundResource = resid;
        }

        public void SetBackgroundColor(Color color)
        {
            BackgroundColor = color;
        }

        public void SetBackgroundDrawable(Drawable background)
        {
            Background = background;
        }

        public void ClearFocus()
        {
        }

        /// <summary>
        /// Always false here. Android's default handles taps on clickable views and returns true
        /// for them, so touches never raise Click in this stub.
        /// </summary>
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            return false;
        }

        /// <summary>
        /// Calls the click handlers, as a tap on the view does.
        /// </summary>
        public virtual bool PerformClick()
        {
            var click = Click;
            click?.Invoke(this, EventArgs.Empty);
            return click != null;
        }

        /// <summary>
        /// Called when the view's screen is shown.
        /// </summary>
        protected virtual void OnAttachedToWindow()
        {
        }

        /// <summary>
        /// Called when the view's screen is closed.
        /// </summary>
        protected virtual void OnDetachedFromWindow()
        {
        }

        internal virtual void AttachToWindow()
        {
            // Each attached view gets the whole display's size here, where Android sizes views by
            // layout; Top is never set.
            var metrics = Phone.Current.Resources.DisplayMetrics;
            Width = metrics.WidthPixels;
            Height = metrics.HeightPixels;
            OnAttachedToWindow();
        }

        internal virtual void DetachFromWindow()
        {
            OnDetachedFromWindow();
        }
    }

    /// <summary>
    /// A view holding child views.
    /// </summary>
    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public DescendantFocusability DescendantFocusability { get; set; }
        public int ChildCount => _children.Count;

        /// <summary>
        /// A child that already has a parent is just re-parented here and stays in the old parent's
        /// list, whereas Android throws for a child that already has a parent.
        /// </summary>
        public void AddView(View child)
        {
            child.Parent = this;
            _children.Add(child);
        }

        /// <summary>
        /// The layout parameters are dropped here; Android stores them on the child.
        /// </summary>
        public void AddView(View child, LayoutParams @params)
        {
            AddView(child);
        }

        public void RemoveAllViews()
        {
            _children.ForEach(c => c.Parent = null);
            _children.Clear();
        }

        public View GetChildAt(int index)
        {
            return index >= 0 && index < _children.Count ? _children[index] : null;
        }

        public override View FindViewById(int id)
        {
            if (Id == id)
            {
                return this;
            }
            foreach (var child in _children)
            {
                var found = child.FindViewById(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        internal override void AttachToWindow()
        {
            base.AttachToWindow();
            _children.ForEach(c => c.AttachToWindow());
        }

        internal override void DetachFromWindow()
        {
            _children.ForEach(c => c.DetachFromWindow());
            base.DetachFromWindow();
        }

        public class LayoutParams
        {
            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; }
            public int Height { get; }
        }
    }

    /// <summary>
    /// Builds views from the app's layout files.
    /// </summary>
    public class LayoutInflater
    {
        private readonly Context _context;

        internal LayoutInflater(Context context)
        {
            _context = context;
        }

        public View Inflate(int resource, ViewGroup root)
        {
            var view = Phone.Current.App.Inflate(resource, _context);
            if (root == null)
            {
                return view;
            }
            root.AddView(view);
            return root;
        }
    }

    /// <summary>
    /// An activity's window: its soft-input mode and flags.
    /// </summary>
    public class Window
    {
        public SoftInput SoftInputMode { get; private set; }
        public WindowManagerFlags Flags { get; private set; }

        public void SetSoftInputMode(SoftInput mode)
        {
            SoftInputMode = mode;
        }

        public void AddFlags(WindowManagerFlags flags)
        {
            Flags |= flags;
        }

        public void ClearFlags(WindowManagerFlags flags)
        {
            Flags &= ~flags;
        }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    public class Display : IWindowManager
    {
        internal Display()
        {
        }

        public SurfaceOrientation Rotation { get; internal set; }
        /// <summary>
        /// Here the display is its own window manager; in Android the window manager and its
        /// default display are separate objects.
        /// </summary>
        Display IWindowManager.DefaultDisplay => this;
    }

    public interface IContextMenuContextMenuInfo
    {
    }

    public interface IMenu
    {
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem GetItem(int index);
        int Size();
    }

    public interface IContextMenu : IMenu
    {
        IContextMenu SetHeaderTitle(string title);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        IContextMenuContextMenuInfo MenuInfo { get; }
        bool IsVisible { get; }
        IMenuItem SetVisible(bool visible);
    }

    /// <summary>
    /// A menu as the phone shows it: a header and items in the order they were added.
    /// </summary>
    internal sealed class Menu : IContextMenu
    {
        internal readonly List<MenuItem> Items = new List<MenuItem>();
        internal IContextMenuContextMenuInfo Info;

        internal string HeaderTitle { get; private set; }

        public IContextMenu SetHeaderTitle(string title)
        {
            HeaderTitle = title;
            return this;
        }

        /// <summary>
        /// Group and order are ignored, so items stay in the order added; Android sorts items by
        /// their order value.
        /// </summary>
        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem(itemId, title, this);
            Items.Add(item);
            return item;
        }

        public IMenuItem GetItem(int index)
        {
            if (index < 0 || index >= Items.Count)
            {
                throw new Java.Lang.IndexOutOfBoundsException("Invalid index " + index + ", size is " + Items.Count);
            }
            return Items[index];
        }

        public int Size() => Items.Count;
    }

    internal sealed class MenuItem : IMenuItem
    {
        private readonly Menu _menu;

        internal MenuItem(int itemId, string title, Menu menu)
        {
            ItemId = itemId;
            Title = title;
            _menu = menu;
            IsVisible = true;
        }

        internal string Title { get; }
        public int ItemId { get; }
        public Java.Lang.ICharSequence TitleFormatted => new Java.Lang.String(Title);
        public IContextMenuContextMenuInfo MenuInfo => _menu.Info;
        public bool IsVisible { get; private set; }

        public IMenuItem SetVisible(bool visible)
        {
            IsVisible = visible;
            return this;
        }
    }

    /// <summary>
    /// One touch: what happened and where, in view pixels.
    /// </summary>
    public class MotionEvent
    {
        private readonly float _x;
        private readonly float _y;

        public MotionEvent(MotionEventActions action, float x, float y)
        {
            ActionMasked = action;
            _x = x;
            _y = y;
        }

        public MotionEventActions ActionMasked { get; }
        public float GetX() => _x;
        public float GetY() => _y;
    }

    /// <summary>
    /// Pinch detection. The phone has one finger only, so the scale stays 1.
    /// </summary>
    public class ScaleGestureDetector
    {
        public ScaleGestureDetector(Context context, SimpleOnScaleGestureListener listener)
        {
        }

        public float ScaleFactor => 1f;

        public bool OnTouchEvent(MotionEvent e)
        {
            return true;
        }

        public class SimpleOnScaleGestureListener : Java.Lang.Object
        {
            public virtual bool OnScale(ScaleGestureDetector detector)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Turns touches into gestures: a down then an up is a tap, a move after a down is a scroll.
    /// </summary>
    public class GestureDetector
    {
        private readonly SimpleOnGestureListener _listener;
        private MotionEvent _down;
        private MotionEvent _last;

        public GestureDetector(Context context, SimpleOnGestureListener listener)
        {
            _listener = listener;
        }

        public bool IsLongpressEnabled { get; set; }

        public bool OnTouchEvent(MotionEvent e)
        {
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    _down = _last = e;
                    return true;
                // Each Move after a Down calls OnScroll with no touch-slop threshold, unlike
                // Android. OnLongPress is never called, whatever IsLongpressEnabled says.
                case MotionEventActions.Move when _down != null:
                    var handled = _listener.OnScroll(_down, e, _last.GetX() - e.GetX(), _last.GetY() - e.GetY());
                    _last = e;
                    return handled;
                case MotionEventActions.Up when _down != null:
                    var tapped = _last == _down && _listener.OnSingleTapUp(e);
                    _down = null;
                    return tapped;
            }
            return false;
        }

        public class SimpleOnGestureListener : Java.Lang.Object
        {
            public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
            {
                return false;
            }

            public virtual bool OnSingleTapUp(MotionEvent e)
            {
                return false;
            }

            public virtual void OnLongPress(MotionEvent e)
            {
            }
        }
    }
}

namespace Android.Views.InputMethods
{
    /// <summary>
    /// The soft keyboard's manager; nothing of it is called, the type keeps the namespace.
    /// </summary>
    public class InputMethodManager
    {
    }
}
