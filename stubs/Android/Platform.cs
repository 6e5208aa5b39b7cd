// Stand-in for the Android framework (the phone): OS folders, URIs, metrics, logging, media, the
// framework's own resources, and the Java types the app meets.
using System;
using System.Threading;

namespace Android
{
    /// <summary>
    /// The framework's own layouts and ids.
    /// </summary>
    public static class Resource
    {
        public static class Layout
        {
            public const int SimpleSpinnerItem = 0x01090001;
            public const int SimpleSpinnerDropDownItem = 0x01090002;
            public const int SelectDialogSingleChoice = 0x01090003;
        }

        public static class Id
        {
            public const int Text1 = 0x01020001;
        }
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public interface IParcelable
    {
    }

    /// <summary>
    /// The phone's folders, under its home: external storage is "sdcard".
    /// </summary>
    public static class Environment
    {
        public const string DirectoryPictures = "Pictures";

        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Phone.Current.ExternalStorage);

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            return new Java.IO.File(System.IO.Path.Combine(Phone.Current.ExternalStorage, type));
        }
    }
}

namespace Android.Net
{
    public class Uri : Android.OS.IParcelable
    {
        private readonly string _text;

        private Uri(string text)
        {
            _text = text;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public string Scheme => _text.Contains(":") ? _text.Substring(0, _text.IndexOf(':')) : null;

        /// <summary>
        /// The decoded path: "file:///a/b%20c" gives "/a/b c".
        /// </summary>
        public string Path => System.Uri.TryCreate(_text, UriKind.Absolute, out var uri)
            ? System.Uri.UnescapeDataString(uri.AbsolutePath)
            : _text;

        public override string ToString() => _text;
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// The app's ids are fixed here, so there is nothing to update.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Util
{
    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2
    }

    public class DisplayMetrics
    {
        public float Density;
        public float ScaledDensity;
        public float Xdpi;
        public float Ydpi;
        public int WidthPixels;
        public int HeightPixels;
    }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip:
                    return value * metrics.Density;
                case ComplexUnitType.Sp:
                    return value * metrics.ScaledDensity;
                default:
                    return value;
            }
        }
    }

    /// <summary>
    /// The phone's log, written to the debug output.
    /// </summary>
    public static class Log
    {
        public static int Info(string tag, string msg)
        {
            return Write("I", tag, msg);
        }

        public static int Verbose(string tag, string msg)
        {
            return Write("V", tag, msg);
        }

        public static int Verbose(string tag, string format, params object[] args)
        {
            return Write("V", tag, string.Format(format, args));
        }

        private static int Write(string level, string tag, string msg)
        {
            System.Diagnostics.Debug.WriteLine(level + "/" + tag + ": " + msg);
            return msg.Length;
        }
    }
}

namespace Android.Media
{
    public enum Stream
    {
        Music = 3
    }

    /// <summary>
    /// Plays nothing: the phone has no speaker. Create gives null for a sound the app lacks.
    /// </summary>
    public class MediaPlayer
    {
        private MediaPlayer()
        {
        }

        public static MediaPlayer Create(Android.Content.Context context, int resid)
        {
            return Phone.Current.App.ResourceFile("Raw", "raw", resid) == null ? null : new MediaPlayer();
        }

        /// <summary>
        /// Raised when the sound has played to its end: here at once, as nothing plays.
        /// </summary>
        public event EventHandler Completion;

        public void Start()
        {
            Completion?.Invoke(this, EventArgs.Empty);
        }

        public void Release()
        {
        }
    }
}

namespace Android.Preferences
{
    /// <summary>
    /// Not called by the app; the type keeps the imported namespace.
    /// </summary>
    public static class PreferenceManager
    {
    }
}

namespace Android.Text.Method
{
    /// <summary>
    /// Not called by the app; the type keeps the imported namespace.
    /// </summary>
    public class PasswordTransformationMethod
    {
    }
}

namespace Android.Database.Sqlite
{
    /// <summary>
    /// Not called by the app; the type keeps the imported namespace.
    /// </summary>
    public class SQLiteOpenHelper
    {
    }
}

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public virtual void Dispose()
        {
        }
    }

    public interface ICharSequence
    {
    }

    public sealed class String : Object, ICharSequence
    {
        private readonly string _value;

        public String(string value)
        {
            _value = value;
        }

        public override string ToString() => _value;
    }

    public class IndexOutOfBoundsException : Exception
    {
        public IndexOutOfBoundsException(string message) : base(message)
        {
        }
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }
    }
}

namespace Java.Nio
{
    /// <summary>
    /// A buffer over an array with a position; bitmaps copy their bytes in and out of it.
    /// </summary>
    public abstract class Buffer
    {
        public int Position { get; protected set; }

        public Buffer Rewind()
        {
            Position = 0;
            return this;
        }

        internal abstract void Put(byte[] bytes);
        internal abstract void Get(byte[] bytes);
    }

    public sealed class ShortBuffer : Buffer
    {
        private readonly short[] _array;

        private ShortBuffer(short[] array)
        {
            _array = array;
        }

        public static ShortBuffer Wrap(short[] array)
        {
            return new ShortBuffer(array);
        }

        internal override void Put(byte[] bytes)
        {
            var count = Math.Min(bytes.Length / 2, _array.Length - Position);
            System.Buffer.BlockCopy(bytes, 0, _array, Position * 2, count * 2);
            Position += count;
        }

        internal override void Get(byte[] bytes)
        {
            var count = Math.Min(bytes.Length / 2, _array.Length - Position);
            System.Buffer.BlockCopy(_array, Position * 2, bytes, 0, count * 2);
            Position += count;
        }
    }
}

namespace Java.Util.Concurrent.Atomic
{
    public class AtomicInteger
    {
        private int _value;

        public AtomicInteger(int initialValue)
        {
            _value = initialValue;
        }

        public int Get() => Volatile.Read(ref _value);

        public bool CompareAndSet(int expect, int update)
        {
            return Interlocked.CompareExchange(ref _value, update, expect) == expect;
        }
    }
}
