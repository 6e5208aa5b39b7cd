// Stand-in for OpenTK's Android game view (a renderer, not rebuilt here): a view whose render loop
// calls OnRenderFrame on its own thread while it runs; the phone loads it when its screen is shown
// and unloads it when the screen closes.
using System;
using System.Threading;
using Android;
using Android.Content;
using Android.Views;

namespace OpenTK
{
    public class FrameEventArgs : EventArgs
    {
        public FrameEventArgs(double time)
        {
            Time = time;
        }

        /// <summary>
        /// Seconds since the previous frame.
        /// </summary>
        public double Time { get; }
    }
}

namespace OpenTK.Graphics
{
    public class GraphicsMode
    {
    }
}

namespace OpenTK.Graphics.OpenGL
{
    /// <summary>
    /// Not called by the code; the type keeps the imported namespace.
    /// </summary>
    public enum ErrorCode
    {
        NoError = 0
    }
}

namespace OpenTK.Platform.Android
{
    public class AndroidGraphicsMode : OpenTK.Graphics.GraphicsMode
    {
        public AndroidGraphicsMode(int color, int depth, int stencil, int samples, int buffers, bool stereo)
        {
        }
    }

    /// <summary>
    /// A view drawn by GL. Shown: CreateFrameBuffer, then OnLoad (which calls Run to start the
    /// loop). Run: OnRenderFrame about 30 times a second on the loop's thread, skipped while
    /// paused. Closed: the loop stops, then OnUnload.
    /// </summary>
    public class AndroidGameView : View
    {
        private const int FrameMs = 33;

        private Thread _loop;
        private volatile bool _running;
        private volatile bool _paused;

        public AndroidGameView(Context context) : base(context)
        {
        }

        public OpenTK.Graphics.GraphicsMode GraphicsMode { get; set; }

        /// <summary>
        /// There is no GPU surface to set up.
        /// </summary>
        protected virtual void CreateFrameBuffer()
        {
        }

        protected virtual void OnLoad(EventArgs e)
        {
        }

        protected virtual void OnUnload(EventArgs e)
        {
        }

        protected virtual void OnRenderFrame(FrameEventArgs e)
        {
        }

        public void Run()
        {
            if (_running)
            {
                return;
            }
            _running = true;
            _loop = new Thread(Loop) { IsBackground = true, Name = "GL render loop" };
            _loop.Start();
        }

        public void Pause()
        {
            _paused = true;
        }

        public void Resume()
        {
            _paused = false;
        }

        /// <summary>
        /// Shows the drawn frame; there is no screen to show it on.
        /// </summary>
        public void SwapBuffers()
        {
        }

        protected override void OnAttachedToWindow()
        {
            CreateFrameBuffer();
            OnLoad(EventArgs.Empty);
        }

        protected override void OnDetachedFromWindow()
        {
            _running = false;
            if (_loop != null && _loop != Thread.CurrentThread)
            {
                _loop.Join(2000);
            }
            OnUnload(EventArgs.Empty);
        }

        private void Loop()
        {
            var last = DateTime.UtcNow;
            try
            {
                while (_running)
                {
                    var now = DateTime.UtcNow;
                    if (!_paused)
                    {
                        OnRenderFrame(new FrameEventArgs((now - last).TotalSeconds));
                    }
                    last = now;
                    Thread.Sleep(FrameMs);
                }
            }
            catch (Exception e)
            {
                _running = false;
                Phone.Current?.ReportCrash(e);
            }
        }
    }
}
