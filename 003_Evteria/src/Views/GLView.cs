using System;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Opengl;
using Android.Util;
using Android.Views;
using Java.Nio;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.ES11;
using OpenTK.Platform.Android;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Communication.Font;
using Communication.Textures;
using Xamarin.Forms;
using Evteria.RemoteOperator;
using Evteria.Models;
using System.Runtime.InteropServices;
using System.Linq;
using Microsoft.AppCenter.Crashes;
using Communication.DrawItemModels;
using Communication;
using Size = Xamarin.Forms.Size;
using Color = Xamarin.Forms.Color;
using PointF = Android.Graphics.PointF;
using Rect = Android.Graphics.Rect;

namespace Evteria.Views
{
    /// <summary>
    /// GL view.
    /// </summary>
    class GLView : AndroidGameView
    {
        /// <summary>
        /// The touch mode.
        /// </summary>
        enum TouchMode
        {
            None,
            Drag,
            Zoom
        }

        /// <summary>
        /// Simple class that implements IOnScaleGestureListener and
        /// responds to scaling events.
        /// </summary>
        private class ScaleListener : ScaleGestureDetector.SimpleOnScaleGestureListener
        {
            /// <summary>
            /// The on scale.
            /// </summary>
            private readonly Func<ScaleGestureDetector, bool> onScale;

            /// <summary>
            /// Initializes a new instance of the <see cref="T:Evteria.Views.GLView.ScaleListener"/> class.
            /// </summary>
            /// <param name="onScale">On scale.</param>
            public ScaleListener(Func<ScaleGestureDetector, bool> onScale)
            {
                this.onScale = onScale;
            }

            /// <summary>
            /// This method is called when scaling takes place.
            /// </summary>
            /// <returns>The scale.</returns>
            /// <param name="detector">Detector.</param>
            public override bool OnScale(ScaleGestureDetector detector)
            {
                return onScale(detector);
            }
        }

        /// <summary>
        /// Simple class that implements IOnGestureListener and handles
        /// taps detected by the gesture detector.
        /// </summary>
        private class GestureListener : GestureDetector.SimpleOnGestureListener
        {
            /// <summary>
            /// The on tap.
            /// </summary>
            private readonly Func<MotionEvent, bool> onTap;

            /// <summary>
            /// The on long press.
            /// </summary>
            private readonly Func<MotionEvent, bool> onLongPress;

            /// <summary>
            /// The on scroll.
            /// </summary>
            private readonly Func<MotionEvent, MotionEvent, float, float, bool> onScroll;

            /// <summary>
            /// Initializes a new instance of the <see cref="Evteria.Views.GLView+GestureListener"/> class.
            /// </summary>
            /// <param name="onTap">On tap.</param>
            /// <param name="onLongPress">On long press.</param>
            /// <param name="onScroll">On scroll.</param>
            public GestureListener(Func<MotionEvent, bool> onTap, Func<MotionEvent, bool> onLongPress, Func<MotionEvent, MotionEvent, float, float, bool> onScroll)
            {
                this.onTap = onTap;
                this.onLongPress = onLongPress;
                this.onScroll = onScroll;
            }

            /// <summary>
            /// This method is called when a scroll gesture has been detected.
            /// </summary>
            /// <returns>The scroll.</returns>
            /// <param name="e1">E1.</param>
            /// <param name="e2">E2.</param>
            /// <param name="distanceX">Distance x.</param>
            /// <param name="distanceY">Distance y.</param>
            public override bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
            {
                return onScroll(e1, e2, distanceX, distanceY);
            }

            /// <summary>
            /// This method is called when a single tap has been detected.
            /// </summary>
            /// <returns>The single tap up.</returns>
            /// <param name="e">E.</param>
            public override bool OnSingleTapUp(MotionEvent e)
            {
                return onTap(e);
            }

            /// <summary>
            /// This method is called when a long press has been detected.
            /// </summary>
            /// <param name="e">E.</param>
            public override void OnLongPress(MotionEvent e)
            {
                onLongPress(e);
            }
        }

        /// <summary>
        /// The scale detector.
        /// </summary>
        private ScaleGestureDetector scaleDetector;

        /// <summary>
        /// The gesture detector.
        /// </summary>
        private GestureDetector gestureDetector;

        /// <summary>
        /// Current mode/
        /// </summary>
        private TouchMode touchMode = TouchMode.None;

        /// <summary>
        /// The last registered single tap position.
        /// </summary>
        private PointF longPress = null;

        // Fields for zoom
        /// <summary>
        /// The zoom.
        /// </summary>
        public float zoom = 1f;

        /// <summary>
        /// The width of the view.
        /// </summary>
        private float viewWidth = 2f;

        /// <summary>
        /// The height of the view.
        /// </summary>
        private float viewHeight = 2f;

        /// <summary>
        /// The controller's width.
        /// </summary>
        private float controllerWidth = 2f;

        /// <summary>
        /// The controller's height.
        /// </summary>
        private float controllerHeight = 2f;

        /// <summary>
        /// The stopwatch that tracks when a key has been pressed.
        /// </summary>
        private System.Diagnostics.Stopwatch _touchWatch = new System.Diagnostics.Stopwatch();

        /// <summary>
        /// <see langword="true"/> if the first refresh; otherwise, <see langword="false"/>
        /// </summary>
        private bool displayOnce = true;

        /// <summary>
        /// <see langword="true"/> if _screen should be saved; otherwise, <see langword="false"/>.
        /// </summary>
        private bool _screenshot;

        /// <summary>
        /// <see langword="true"/> if orientation of the controller is landscape; otherwise, <see langword="false"/>.
        /// </summary>
        private bool _prevOrientationIsLandscape;

        /// <summary>
        /// The show touch x.
        /// </summary>
        private int _showTouchX;

        /// <summary>
        /// The show touch y.
        /// </summary>
        private int _showTouchY;

        /// <summary>
        /// The show touch opacity.
        /// </summary>
        private int _showTouchOpacity;

        // Fields for reacting to touch events.

        /// <summary>
        /// The presenter.
        /// </summary>
        Evteria.RemoteOperator.Presenter _presenter;

        // Fields for panning.

        /// <summary>
        /// The prevx.
        /// </summary>
        private float prevx;

        /// <summary>
        /// The prevy.
        /// </summary>
        private float prevy;

        /// <summary>
        /// The is clikc x.
        /// </summary>
        private float isClikcX;

        /// <summary>
        /// The is clikc y.
        /// </summary>
        private float isClikcY;

        /// <summary>
        /// The xangle.
        /// </summary>
        private float xangle;

        /// <summary>
        /// The yangle.
        /// </summary>
        private float yangle;

        /// <summary>
        /// The xT.
        /// </summary>
        public float xT;

        /// <summary>
        /// The yT.
        /// </summary>
        public float yT;

        /// <summary>
        /// The xPan.
        /// </summary>
        public float xPan;

        /// <summary>
        /// The yPan.
        /// </summary>
        public float yPan;

        /// <summary>
        /// The zD.
        /// </summary>
        public float zD;

        /// <summary>
        /// <see langword="true"/> if ready to draw; otherwise, <see langword="false"/>.
        /// </summary>
        private bool isCalcOrtho;

        /// <summary>
        /// The texture identifiers.
        /// </summary>
        private int[] textureIds;

        /// <summary>
        /// The extra texture identifiers.
        /// </summary>
        private List<int> ExtraTextureIds;

        // Font storage
        /// <summary>
        /// The default font cache.
        /// </summary>
        private DefaultFontCache DefaultFontCache;

        // Binary Image Storage

        /// <summary>
        /// The cach texture crc. The render thread adds to it while the builder thread reads it.
        /// </summary>
        private ConcurrentDictionary<int, int> CachTextureCrc;

        /// <summary>
        /// The delegator class.
        /// </summary>
        public Delegator Delegator;

        /// <summary>
        /// The building list thread that run RemoteOperator.Presenter.
        /// </summary>
        private System.Threading.Thread BuildingListThread;

        /// <summary>
        /// <see langword="true"/> if running BuildingListThread; otherwise, <see langword="false"/>.
        /// </summary>
        private bool IsRunBuildingListThread = true;

        /// <summary>
        /// The ratio between view pixels and controller units.
        /// </summary>
        private float pixelsPerUnit;
        
        /// <summary>
        /// The loader's angle.
        /// </summary>
        private int loaderAlfa;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Evteria.Views.GLView"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        public GLView(Context context)
            : base(context)
        {
            this.textureIds = new int[Enum.GetValues(typeof(Textures)).Length];
            this.ExtraTextureIds = new List<int>();
            this.DefaultFontCache = new DefaultFontCache();
            this.CachTextureCrc = new ConcurrentDictionary<int, int>();

            #region copypaste methods of delegit in Communication 

            Delegator = new Delegator();

            //functions using a pointer to the element of list
            Delegator.GetTextSizeDelItem = GetTextSize;
            Delegator.DrawStaticTextureDelItem = DrawStaticTexture;
            Delegator.DrawTextDelItem = DrawText;
            Delegator.DrawCrcTextureWithLodeDelItem = DrawCrcTextureWithLode;
            Delegator.DrawCrcTextureDelItem = DrawCrcTexture;
            Delegator.DrawGLMatrixCurrentColorDelItem = DrawGLMatrixCurrentColor;
            Delegator.DrawGLMatrixDelItem = DrawGLMatrix;

            //store something in a list of elements
            Delegator.DrawStaticTextureDel = BuildingStaticTexture;
            Delegator.DrawTextDel = BuildingText;
            Delegator.DrawCrcTextureWithLodeDel = BuildingCrcTextureWithLode;
            Delegator.DrawCrcTextureDel = BuildingCrcTexture;
            Delegator.DrawGLMatrixCurrentColorDel = BuildingGLMatrixCurrentColor;
            Delegator.DrawGLMatrixDel = BuildingGLMatrix;
            #endregion

            // If ConnectData.Presenter is not set, the controller size keeps its default of 2 and
            // any error is ignored.
            _presenter = ConnectData.Presenter;

            try
            {
                Drawer.Delegator = this.Delegator;

                controllerWidth = _presenter.RemotePLC.DisplayWidth;
                controllerHeight = _presenter.RemotePLC.DisplayHeight;
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Handles the scale.
        /// </summary>
        /// <returns><c>true</c>, if scale was handled, <c>false</c> otherwise.</returns>
        /// <param name="detector">Detector.</param>
        private bool HandleScale(ScaleGestureDetector detector)
        {
            // The zoom is clamped to the range 1 to 6, so the screen never shrinks below its
            // fitted size. Because of this, the pan limits only ever need to handle a screen
            // larger than or equal to the view.
            zoom *= detector.ScaleFactor;

            if (zoom < 1)
            {
                zoom = 1;
            }

            if (zoom > 6f)
            {
                zoom = 6f;
            }

            // This re-centres the scaled screen. The offset is divided by zoom because
            // OnRenderFrame applies GL.Translate after GL.Scale, so the translation is itself
            // multiplied by zoom. For example, with viewWidth 800, controllerWidth 400 and zoom 2,
            // xT = (800 - 800) / 2 / 2 = 0.
            xT = (viewWidth - controllerWidth * zoom) / 2 / zoom;
            yT = (viewHeight - controllerHeight * zoom) / 2 / zoom;

            return true;
        }

        /// <summary>
        /// Handles the pan.
        /// </summary>
        private bool HandlePan(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
        {
            // Finger movement in pixels is converted to controller units by dividing by zoom and
            // pixelsPerUnit. The distance is subtracted because the gesture detector reports it as
            // the previous position minus the current one, so the content follows the finger.
            xPan -= distanceX / zoom / pixelsPerUnit;
            yPan -= distanceY / zoom / pixelsPerUnit;

            return true;
        }

        /// <summary>
        /// Handles the tap.
        /// </summary>
        /// <returns><c>true</c>, if tap was handled, <c>false</c> otherwise.</returns>
        /// <param name="e">E.</param>
        private bool HandleTap(MotionEvent e)
        {
            SetTouchEvent(e.GetX(), e.GetY(), RemoteOperator.Utils.en_MouseEvent.MouseUp);

            return true;
        }

        /// <summary>
        /// Handles the long press.
        /// </summary>
        /// <returns><c>true</c>, if long press was handled, <c>false</c> otherwise.</returns>
        /// <param name="e">E.</param>
        private bool HandleLongPress(MotionEvent e)
        {
            // Long presses are ignored once a second finger has switched the view into zoom mode.
            if (this.touchMode != TouchMode.Drag)
                return true;

            longPress = new PointF(e.GetX(), e.GetY());

            SetTouchEvent(e.GetX(), e.GetY(), RemoteOperator.Utils.en_MouseEvent.MouseMove);

            return true;
        }

        /// <summary>
        /// For handling scales and taps.
        /// </summary>
        /// <returns><c>true</c>, if event was handled, <c>false</c> otherwise.</returns>
        /// <param name="e">an event.</param>
        public override bool OnTouchEvent(MotionEvent e)
        {
            switch (e.ActionMasked)
            {
                // The first finger selects drag, which hands events to the tap, long-press and
                // scroll detector. A second finger switches to zoom, which feeds only the scale
                // detector until the last finger lifts.
                case MotionEventActions.Down:
                    this.touchMode = TouchMode.Drag;
                    break;
                case MotionEventActions.PointerDown:
                    this.touchMode = TouchMode.Zoom;
                    break;
                case MotionEventActions.Up:
                    // A long press only sets MouseMove, which sends nothing. The touch and its
                    // release (MouseUp) are sent here, once the finger lifts, at the position where
                    // the long press was detected.
                    if (longPress != null)
                    {
                        SetTouchEvent(longPress.X, longPress.Y, RemoteOperator.Utils.en_MouseEvent.MouseUp);
                        longPress = null;
                    }

                    if (this.touchMode == TouchMode.Zoom)
                        this.touchMode = TouchMode.None;
                    break;
                case MotionEventActions.PointerUp:
                    break;
            }

            if (this.touchMode == TouchMode.Zoom)
            {
                scaleDetector.OnTouchEvent(e);
            }
            else if (this.touchMode == TouchMode.Drag)
            {
                gestureDetector.OnTouchEvent(e);
            }

            return true;
        }

        /// <summary>
        /// Sets the touch event.
        /// </summary>
        /// <param name="pX">P x.</param>
        /// <param name="pY">P y.</param>
        private void SetTouchEvent(float pX, float pY, RemoteOperator.Utils.en_MouseEvent pMouseEvent)
        {
            if (ConnectData.ViewOnly || !ConnectData.RunPlayer)
            {
                return;
            }

            // This converts a touch in device pixels into controller units. viewWidth / this.Width
            // is 1 / pixelsPerUnit, the division by zoom undoes the GL.Scale, and subtracting
            // xT + xPan undoes the GL.Translate in OnRenderFrame. For example, with pixelsPerUnit = 2,
            // zoom = 1 and xT + xPan = 10, a tap at pixel 100 maps to 100 / 2 - 10 = 40.
            float x = viewWidth * pX / (this.Width * zoom) - xT - xPan;
            float y = viewHeight * pY / (this.Height * zoom) - yT - yPan;

            // Touches that land outside the controller's rectangle, such as in the letterbox
            // margins, are dropped. In that case no sound plays, no touch mark is set and nothing
            // is sent.
            if (x < 0 || y < 0 || x > controllerWidth || y > controllerHeight)
            {
                return;
            }
            _presenter.MouseEvent.ButtonStatus = pMouseEvent;
            _presenter.MouseEvent.X = (int)x;
            _presenter.MouseEvent.Y = (int)y;

            if (ConnectData.PlaySound)
            {
                try
                {
                    // A new MediaPlayer is created for every click and released when its sound ends.
                    var mediaPlayer = MediaPlayer.Create(this.Context, Evteria.Resource.Raw.Button);
                    mediaPlayer.Completion += (sender, args) => mediaPlayer.Release();
                    mediaPlayer.Start();
                }
                catch (Exception)
                { }
            }

            if (ConnectData.ShowTouch)
            {
                _showTouchX = (int)x;
                _showTouchY = (int)y;
                _showTouchOpacity = 255;
            }

            try
            {
                _presenter.SendInputEvents();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Sends a key pressed to the controller.
        /// </summary>
        /// <param name="pKeyId">Key identifier.</param>
        public void OnTouchKey(int pKeyId)
        {
            if (ConnectData.Presenter == null || ConnectData.ViewOnly || !ConnectData.RunPlayer)
                return;
            if (ConnectData.PlaySound)
            {
                try
                {
                    var mediaPlayer = MediaPlayer.Create(this.Context, Evteria.Resource.Raw.Button);
                    mediaPlayer.Completion += (sender, args) => mediaPlayer.Release();
                    mediaPlayer.Start();
                }
                catch (Exception)
                { }
            }

            try
            {
                ConnectData.Presenter.SendKey(pKeyId);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Resets fields when orientation changes.
        /// </summary>
        public void OnOrientationChanged()
        {
            zoom = 1f;
            xT = 0f;
            yT = 0f;
            xangle = 0f;
            yangle = 0f;
        }

        /// <summary>
        /// Loads everything needed to start drawing and capturing touch events.
        /// </summary>
        /// <param name="e">Event argument.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Log.Info("CONNECTION", "Loaded");
            scaleDetector = new ScaleGestureDetector(Android.App.Application.Context, new ScaleListener(HandleScale));
            gestureDetector = new GestureDetector(Android.App.Application.Context, new GestureListener(HandleTap, HandleLongPress, HandlePan));
            gestureDetector.IsLongpressEnabled = true;

            // Generate the textures for the static images.
            GL.GenTextures(Enum.GetValues(typeof(Textures)).Length, textureIds);

            foreach(Textures val in Enum.GetValues(typeof(Textures)))
            {
                LoadTexture(Context, StaticTexturesToResourceId(val), textureIds[(int)val]);
            }

            // Run the render loop.
            this.Run();

            // This worker rebuilds the draw list off the GL thread. It clears BuildingList, lets
            // the presenter redraw into it through the Building* delegates, and then swaps it with
            // the list the renderer draws. It runs while the player is running, and always runs
            // once at the start so the first frame gets built.
            BuildingListThread = new System.Threading.Thread(() => 
            {
                try
                {

                    while (IsRunBuildingListThread)
                    {
                        if (ConnectData.RunPlayer || displayOnce)
                        {
                            Int64 iStart = DateTime.Now.Ticks;

                            displayOnce = false;
                            try
                            {
                                // OnUnload disposes the presenter under the same lock, so a pass
                                // never redraws with a presenter that is or is being disposed.
                                lock (Delegator)
                                {
                                    Delegator.BuildingList.Clear();
                                    if (_presenter != null && IsRunBuildingListThread)
                                    {
                                        _presenter.Redraw();
                                    }
                                    Delegator.SwitchLists();
                                }

                                ConnectData.ConnectionStatus = "Connected";

                                Int64 ifinish = DateTime.Now.Ticks - iStart;
                                // RefreshTime is in seconds, since one second is 10,000,000 ticks.
                                // The sleep covers only what is left after the time already spent.
                                // For example, with RefreshTime 1 and a 0.3 s build, it sleeps 0.7
                                // s, and if the build took longer it does not sleep at all.
                                Int64 idelay = (TimeSpan.TicksPerSecond * ConnectData.RefreshTime) - ifinish;

                                if (idelay > 0)
                                {
                                    System.Threading.Thread.Sleep(new TimeSpan(idelay));
                                }
                            }
                            catch (Evteria.ComDriver.ComDriveExceptions ex)
                            {
                                ConnectData.ConnectionStatus = ex.Message;
                            }
                            catch (Exception ex)
                            {
                                ConnectData.ConnectionStatus = ex.Message;
                            }
                        }
                    }
                }
                catch (Exception)
                { }
                finally
                {
                    if (_presenter != null && _presenter.Plc != null)
                    {
                        _presenter.Plc.Disconnect();
                    }
                    else
                    {
                        Log.Info("CONNECTION", "NOT Disconnected");
                    }
                }
            });

            BuildingListThread.Start();
        }

        /// <summary>
        /// Frees resources when the view gets unloaded.
        /// </summary>
        /// <param name="e">Event argument.</param>
        protected override void OnUnload(EventArgs e)
        {
            GL.DeleteTextures(textureIds.Length, textureIds);
            GL.DeleteTextures(ExtraTextureIds.Count, ExtraTextureIds.ToArray());

            var allFont = DefaultFontCache.GetAllFontTextureId();
            GL.DeleteTextures(allFont.Count, allFont.Select(pX => pX.FontTextureId).ToArray());
            lock (DefaultFontCache)
            {
                DefaultFontCache.RemoveAllFontTextureId();
            }

            GL.DeleteTextures(CachTextureCrc.Values.Count, CachTextureCrc.Values.ToArray());
            CachTextureCrc.Clear();

            // Clearing this flag ends the worker loop after its current pass, and its finally
            // block then disconnects. The lock waits for a pass under way to end.
            lock (Delegator)
            {
                IsRunBuildingListThread = false;

                if (_presenter != null)
                {
                    _presenter.Dispose();
                }
            }

        }

        /// <summary>
        /// Load OpenGL engine by default or a custom setting.
        /// </summary>
        protected override void CreateFrameBuffer()
        {
            try
            {
                Log.Verbose("GLCube", "Loading with default settings");

                // Check to see if the default Android context can be created properly.
                base.CreateFrameBuffer();
                return;
            }
            catch (Exception ex)
            {
                Log.Verbose("GLCube", "{0}", ex);
                // Attempt to fallback to our custom context setup
            }

            try
            {
                Log.Verbose("GLCube", "Loading with custom Android settings (low mode)");

                // This is a graphics setting that sets everything to the lowest mode possible so
                // the device returns a reliable graphics setup.
                this.GraphicsMode = new AndroidGraphicsMode(0, 0, 0, 0, 0, false);
                base.CreateFrameBuffer();
                return;
            }
            catch (Exception ex)
            {
                Log.Verbose("GLCube", "{0}", ex);
            }

            throw new Exception("Can't load egl, aborting");
        }

        /// <summary>
        /// Calcs the connection for transforming 
        /// the scene from the default dimensions to the fit screen resolution.
        /// </summary>
        private void CalcOrtho()
        {
            // Set the viewport
            if ((float)this.Width / (float)this.Height > controllerWidth / controllerHeight)
            {
                viewHeight = controllerHeight;

                pixelsPerUnit = (this.Height) / controllerHeight;
                viewWidth = (this.Width) / pixelsPerUnit;

                // Unlike HandleScale, this does not divide by zoom, so the two formulas agree only
                // while zoom is 1.
                xT = (viewWidth - controllerWidth * zoom) / 2;
                yangle = ((-1 * xT) * (this.Height) * zoom) / (viewHeight);
            }
            else
            {
                viewWidth = controllerWidth;

                pixelsPerUnit = this.Width / controllerWidth;
                viewHeight = this.Height / pixelsPerUnit;

                yT = (viewHeight - controllerHeight * zoom) / 2;
                xangle = (-1 * yT) * (this.Width) * zoom / viewWidth;
            }
        }

        /// <summary>
        /// Checks the pan limits
        /// </summary>
        private void CheckPanLimits()
        {
            // Panning is allowed only along an axis where the zoomed screen is larger than the
            // view. On any other axis the pan is reset to zero, so the screen stays centred there.
            bool isXMore = controllerWidth * zoom > viewWidth;
            bool isYMore = controllerHeight * zoom > viewHeight;

            if (!isXMore)
                xPan = 0;

            if (!isYMore)
                yPan = 0;

            // Restriction for panning in the X axis
            if (isXMore)
            {
                // Here xT is zero or negative, because the zoomed screen overflows the view. These
                // two checks are meant to keep xPan between xT and -xT, and CheckPanLimits runs on
                // every frame, which re-applies the limits after each pan or zoom.
                if (xT + xPan > 0)
                {
                    xPan = -xT;
                }
                if (xPan < xT)
                {
                    xPan = xT;
                }
            }

            // Restriction for panning in the Y axis
            if (isYMore)
            {
                if (yT + yPan > 0)
                {
                   yPan = -yT;
                }
                if (yPan < yT)
                {
                   yPan = yT;
                }
            }
        }

        /// <summary>
        /// Runs drawer.
        /// </summary>
        /// <param name="e">E.</param>
        protected override void OnRenderFrame(OpenTK.FrameEventArgs e)
        {
            base.OnRenderFrame(e);

            // CalcOrtho runs on the first frame and again whenever the view flips between
            // landscape and portrait. Other size changes that keep the same orientation do not
            // recompute the projection.
            if (!isCalcOrtho || _prevOrientationIsLandscape != (this.Width > this.Height))
            {
                CalcOrtho();
                isCalcOrtho = true;
                _prevOrientationIsLandscape = (this.Width > this.Height);
            }

            CheckPanLimits();

            GL.PushMatrix();

            GL.MatrixMode(All.Projection);
            GL.LoadIdentity();

            // Set the viewing area to the calculated view size.
            GL.Ortho(0f, viewWidth, viewHeight, 0, -1f, 1f);

            GL.ClearColor(0f, 0f, 0f, 1);
            GL.Clear(ClearBufferMask.ColorBufferBit);


            // The order matters: scaling first means the following translate is in unscaled
            // controller units multiplied by zoom. SetTouchEvent and HandleScale rely on this
            // order.
            GL.Scale(zoom, zoom, 1f);

            GL.Translate(xT + xPan, yT + yPan, 0);

            Delegator.RenderDrawList();

            // An empty draw list means no frame has been built yet, so a spinning icon is shown in
            // its place.
            if (Delegator.DrawList.Count == 0)
                DrawLoader();

            GL.PushMatrix();

            GL.MatrixMode(All.Modelview);

            GL.DisableClientState(All.ColorArray);
            GL.EnableClientState(All.CurrentColor);
            GL.EnableClientState(All.VertexArray);
            GL.Enable(All.LineSmooth);

            GL.LineWidth(1f);
            // This draws a red outline around the controller's area. The loop uses only the first
            // four of the five listed vertices.
            GL.VertexPointer(2, All.Float, 0, new float[] { 0, controllerHeight, controllerWidth, controllerHeight, controllerWidth, 0, 0, 0, 0, controllerHeight });
            GL.Color4(255, 0, 0, 255);
            GL.DrawArrays(All.LineLoop, 0, 4);

            GL.Disable(All.LineSmooth);
            GL.DisableClientState(All.CurrentColor);
            GL.EnableClientState(All.ColorArray);
            GL.PopMatrix();

            if(_showTouchOpacity > 0)
            {
                DrawTouchPoint();
            }
            GL.PopMatrix();

            // The screenshot is taken after everything is drawn but before SwapBuffers, so
            // ReadPixels reads the finished frame from the back buffer.
            if (_screenshot)
            {
                CreateScreenShot();
                _screenshot = false;
            }

            GL.Flush();
            this.SwapBuffers();
        }

        /// <summary>
        /// Creates textures for the input resource id, that identifies a picture.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="resourceId">Resource identifier.</param>
        /// <param name="tex_id">Tex identifier.</param>
        private void LoadTexture(Context context, int resourceId, int tex_id)
        {
            GL.BindTexture(All.Texture2D, tex_id);
            GL.TexParameterx(All.Texture2D, All.TextureMagFilter, (int)All.Linear);
            GL.TexParameterx(All.Texture2D, All.TextureMinFilter, (int)All.Linear);
            GL.TexParameterx(All.Texture2D, All.TextureWrapS, (int)All.ClampToEdge);
            GL.TexParameterx(All.Texture2D, All.TextureWrapT, (int)All.ClampToEdge);
            Console.WriteLine("Res: " + resourceId);
            var bitmap = Android.Graphics.BitmapFactory.DecodeResource(context.Resources, resourceId);
            GLUtils.TexImage2D((int)All.Texture2D, 0, bitmap, 0);
        }

        /// <summary>
        /// Binds a texture from an input identifier.
        /// </summary>
        /// <param name="pTextureId">Texture identifier.</param>
        /// <param name="pPointer">Borders points.</param>
        public void DrawTexture(int pTextureId, float[] pPointer)
        {
            GL.PushMatrix();

            GL.MatrixMode(All.Modelview);

            GL.Enable(All.Texture2D);


            GL.BindTexture(All.Texture2D, pTextureId);


            // Turn on alpha blending
            GL.Enable(All.Blend);
            GL.BlendFunc(All.SrcAlpha, All.OneMinusSrcAlpha);


            // Enable states we want for the texture
            GL.EnableClientState(All.TextureCoordArray);
            GL.EnableClientState(All.VertexArray);
            GL.DisableClientState(All.ColorArray);
            GL.DisableClientState(All.CurrentColor);

            // Set the color to use for the texture quad itself.
            GL.Color4(255, 255, 255, 255);

            // Load the vertex and texture buffers so we can render them
            GL.VertexPointer(2, All.Float, 0, pPointer);

            // texture coordinates of the quad
            GL.TexCoordPointer(2, All.Float, 0, new float[] { 0, 1, 1, 1, 1, 0, 0, 0 });

            GL.DrawArrays(All.TriangleFan, 0, 4);

            // Turn Blending Off
            GL.Disable(All.Blend);

            GL.Disable(All.Texture2D);

            GL.PopMatrix();
        }

        /// <summary>
        /// Gets the texture identifier by a key of resource of static textures.
        /// </summary>
        /// <returns>The resource identifier.</returns>
        /// <param name="pTextures">Textures.</param>
        public int StaticTexturesToResourceId(Textures pTextures)
        {
            switch (pTextures)
            {
                case Textures.CalibrationScreen:
                    return Resource.Drawable.Textures_CALIBRATION;

                case Textures.InfoScreen:
                    return Resource.Drawable.Textures_INFO_MODE;

                case Textures.TAG_ChooseDate:
                    return Resource.Drawable.Textures_KP_CD;

                case Textures.TAG_ChooseDayOfMonth:
                    return Resource.Drawable.Textures_KP_CM;

                case Textures.TAG_ChooseDayOfWeek:
                    return Resource.Drawable.Textures_KP_CW;

                case Textures.ComplexNumeric:
                    return Resource.Drawable.Textures_KP_DEC;

                case Textures.ComplexNumericHex:
                    return Resource.Drawable.Textures_KP_HEX;

                case Textures.SimpleNumericBack:
                    return Resource.Drawable.Textures_KP_LIMIT_BS;

                case Textures.SimpleNumericDel:
                    return Resource.Drawable.Textures_KP_LIMIT_DEL;

                case Textures.MISSING:
                case Textures.ERROR:
                    return Resource.Drawable.Textures_RedX;

                case Textures.TAG_FileBrowser:
                    return Resource.Drawable.Textures_SD_BROWSE;

                case Textures.IgicConfigure:
                    return Resource.Drawable.Textures_SYSTEM_MODE;

                case Textures.led_0:
                    return Resource.Drawable.led_0;

                case Textures.led_1:
                    return Resource.Drawable.led_1;

                case Textures.led_2:
                    return Resource.Drawable.led_2;

                case Textures.led_3:
                    return Resource.Drawable.led_3;

                case Textures.led_4:
                    return Resource.Drawable.led_4;

                case Textures.led_5:
                    return Resource.Drawable.led_5;

                case Textures.led_6:
                    return Resource.Drawable.led_6;

                case Textures.led_7:
                    return Resource.Drawable.led_7;

                case Textures.led_8:
                    return Resource.Drawable.led_8;

                case Textures.led_9:
                    return Resource.Drawable.led_9;

                case Textures.Led_Grey:
                    return Resource.Drawable.Led_Grey;

                case Textures.Led_Green:
                    return Resource.Drawable.Led_Green;

                case Textures.Led_Red:
                    return Resource.Drawable.Led_Red;

                case Textures.opengl_icon:
                    return Resource.Drawable.opengl_icon;
            }

            // If a Textures value has no case here, it falls through to resource id 0.
            return 0;
        }

        /// <summary>
        /// Draws the static image.
        /// </summary>
        /// <param name="pTextures">Textures.</param>
        /// <param name="pPointer">Points.</param>
        public void DrawStaticTexture(Textures pTextures, float[] pPointer)
        {
            GL.PushMatrix();

            GL.MatrixMode(All.Modelview);

            GL.Enable(All.Texture2D);

            GL.BindTexture(All.Texture2D, textureIds[(int)pTextures]);

            // Enable states we want for the texture
            GL.EnableClientState(All.TextureCoordArray);
            GL.EnableClientState(All.VertexArray);
            GL.DisableClientState(All.ColorArray);
            GL.DisableClientState(All.CurrentColor);

            // Set the color to use for the texture quad itself.
            GL.Color4(255, 255, 255, 0);

            // Load the vertex and texture buffers so we can render them
            GL.VertexPointer(2, All.Float, 0, pPointer);

            // texture coordinates of the quad
            GL.TexCoordPointer(2, All.Float, 0, new float[] { 0, 1, 1, 1, 1, 0, 0, 0 });

            GL.DrawArrays(All.TriangleFan, 0, 4);

            GL.EnableClientState(All.ColorArray);

            GL.DisableClientState(All.VertexArray);

            GL.Disable(All.Texture2D);

            GL.PopMatrix();
        }

        /// <summary>
        /// Builds new texture from a font dictionary. 
        /// Calcs size and color.
        /// Binds the texture that has been built.
        /// </summary>
        /// <returns>The text size.</returns>
        /// <param name="pText">Text.</param>
        /// <param name="pTextLeft">Text left.</param>
        /// <param name="pTextTop">Text top.</param>
        /// <param name="pTextSize">Text size.</param>
        /// <param name="pTextColor">Text color.</param>
        /// <param name="pTextBackgroundColor">Text background color.</param>
        public Size DrawText(string pText, float pTextLeft, float pTextTop, float pTextSize, Color pTextColor, Color pTextBackgroundColor)
        {
            //style enge
            int pScalingFactor = 6;
            // Text is rasterised at six times the requested size for sharpness, and its measured
            // width and height are divided by six again afterwards. So a 10-unit font is drawn at
            // 60 px, and a 120 px wide bitmap maps to 20 controller units.
            pTextSize = pTextSize * pScalingFactor;
            //style end

            var font = DefaultFontCache.GetFontTextureId(pText, pTextSize, pTextColor);

            Xamarin.Forms.Size result;

            if (font == null)
            {
                float pWidth = 0;
                float pHeight = 0;

                Android.Text.TextPaint paint = new Android.Text.TextPaint();
                paint.SetStyle(Android.Graphics.Paint.Style.Fill);
                paint.TextSize = pTextSize;
                paint.AntiAlias = true;
                paint.TextAlign = Android.Graphics.Paint.Align.Left;
                paint.SetARGB((int)(pTextColor.A * 255), (int)(pTextColor.R * 255), (int)(pTextColor.G * 255), (int)(pTextColor.B * 255));

                List<Rect> bounds = new List<Rect>();

                int gap = 0;

                foreach (var line in pText.Split('\n'))
                {
                    Rect timesbound = new Rect();
                    paint.GetTextBounds(line, 0, line.Length, timesbound);


                    //MeasureText в отличиe от GetTextBounds учитывает ширину последнего символа правильно (Например: y)
                    float tempWidth = paint.MeasureText(line);
                    // Each line takes the font size plus any descent below the baseline. The line
                    // heights add up to the bitmap height, and the widest line sets its width.
                    float tempHeight = pTextSize + ((timesbound.Bottom > 0) ? timesbound.Bottom : 0) + gap;

                    pHeight += tempHeight;
                    bounds.Add(timesbound);

                    if (pWidth <= tempWidth)
                    {
                        pWidth = tempWidth;
                    }
                }

                font = new DefaultFontCacheItem()
                {
                    Height = pHeight,
                    Width = pWidth,
                    HeightL = (pHeight) / pScalingFactor,
                    WidthL = (pWidth) / pScalingFactor
                };


                // Empty text returns a zero size, and no texture or cache entry is created for it.
                if (pWidth == 0 && pHeight == 0)
                {
                    return new Xamarin.Forms.Size((pWidth) / pScalingFactor, (pHeight) / pScalingFactor);
                }
                //если pTextWidth,pTextHeight равны 0 то при создании битмап присходит исключения
                if (pWidth == 0)
                {
                    pWidth = 1;
                }
                if (pHeight == 0)
                {
                    pHeight = 1;
                }

                //fix background
                //+1 предотвращает вырезыване последнего символа
                pWidth = pWidth + 1;
                pHeight = pHeight + 1;

                // An odd pixel width is rounded up to the next even number, for example 37 becomes
                // 38.
                if ((int)pWidth % 2 > 0)
                {
                    pWidth += 1;
                }

                Android.Graphics.Bitmap bmp = Android.Graphics.Bitmap.CreateBitmap((int)pWidth, (int)pHeight, Android.Graphics.Bitmap.Config.Argb4444);
                Android.Graphics.Canvas tempCanvas = new Android.Graphics.Canvas(bmp);

                bmp.EraseColor(0);

                float baseline = 0;

                paint.TextSize = pTextSize;
                for (int i = 0; i < pText.Split('\n').Length; i++)
                {
                    // The baseline moves down one font size per line, plus that line's descent
                    // measured earlier. This matches the heights added up in the measuring loop.
                    baseline += pTextSize;

                    tempCanvas.DrawText(pText.Split('\n')[i], 0, baseline, paint);

                    baseline += ((bounds[i].Bottom > 0) ? bounds[i].Bottom : 0);
                }


                int[] fontTextureIds = new int[1];

                GL.GenTextures(1, fontTextureIds);

                GL.BindTexture(All.Texture2D, fontTextureIds[0]);
                GL.TexParameter(All.Texture2D, All.TextureMinFilter, (int)All.Nearest);
                GL.TexParameter(All.Texture2D, All.TextureMagFilter, (int)All.Nearest);
                GL.TexParameter(All.Texture2D, All.TextureWrapS, (int)All.ClampToEdge);
                GL.TexParameter(All.Texture2D, All.TextureWrapT, (int)All.ClampToEdge);

                GLUtils.TexImage2D((int)All.Texture2D, 0, bmp, 0);

                try
                {
                    bmp.Recycle();
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }

                font.FontTextureId = fontTextureIds[0];

                // Height and Width set the size of the drawn quad and include the padding added
                // above. HeightL and WidthL are the measured size that is returned to callers.
                font.Height = (pHeight) / pScalingFactor;
                font.Width = (pWidth) / pScalingFactor;

                // The cache is keyed by text, the already scaled size and the colour, so each
                // distinct combination gets its own GL texture. These textures are deleted in
                // OnUnload.
                lock (DefaultFontCache)
                {
                    DefaultFontCache.SetFontTextureId(pText, pTextSize, pTextColor, font);
                }
            }

            result = new Xamarin.Forms.Size(font.WidthL, font.HeightL);

            var pPointer = new float[] { pTextLeft, pTextTop + font.Height, pTextLeft + font.Width, pTextTop + font.Height, pTextLeft + font.Width, pTextTop, pTextLeft, pTextTop };

            GL.PushMatrix();

            GL.MatrixMode(All.Modelview);

            // Turn on alpha blending
            GL.Enable(All.Blend);
            GL.BlendFunc(All.SrcAlpha, All.OneMinusSrcAlpha);

            if (pTextBackgroundColor != Xamarin.Forms.Color.Transparent)
            {
                GL.PushMatrix();

                // Enable states we want for the texture

                GL.EnableClientState(All.VertexArray);
                GL.DisableClientState(All.ColorArray);
                GL.EnableClientState(All.CurrentColor);

                GL.Color4((float)pTextBackgroundColor.R, (float)pTextBackgroundColor.G, (float)pTextBackgroundColor.B, (float)pTextBackgroundColor.A);

                GL.VertexPointer(2, All.Float, 0, pPointer);
                GL.DrawArrays(All.TriangleFan, 0, 4);

                GL.DisableClientState(All.CurrentColor);
                GL.PopMatrix();
            }

            // Drawing with the vertex and texture-coordinate arrays leaves the client states in
            // the order that DrawGLMatrix and the render loop re-enable.
            GL.Color4((byte)255, (byte)255, (byte)255, (byte)0);
            DrawTexture(font.FontTextureId, pPointer);

            // Turn Blending Off
            GL.Disable(All.Blend);

            GL.PopMatrix();

            return result;
        }

        /// <summary>
        /// Loads raw data as a binary image.
        /// </summary>
        /// <param name="pCrcId">Crc identifier.</param>
        /// <param name="pBytes">Bytes.</param>
        /// <param name="pPointer">Points.</param>
        public void DrawCrcTextureWithLode(int pCrcId, byte[] pBytes, float[] pPointer)
        {
            int pTextureId = 0;

            // A texture is made once per CRC id and reused afterwards. It is recorded in both
            // ExtraTextureIds and CachTextureCrc, and OnUnload deletes both collections.
            if (CachTextureCrc.ContainsKey(pCrcId))
            {
                pTextureId = CachTextureCrc[pCrcId];
            }
            else
            {
                int[] pCrcTextureId = new int[1];

                GL.GenTextures(1, pCrcTextureId);

                ExtraTextureIds.Add(pCrcTextureId[0]);

                pTextureId = pCrcTextureId[0];
                CachTextureCrc.TryAdd(pCrcId, pTextureId);

                GL.BindTexture(All.Texture2D, pTextureId);
                GL.TexParameterx(All.Texture2D, All.TextureMagFilter, (int)All.Linear);
                GL.TexParameterx(All.Texture2D, All.TextureMinFilter, (int)All.Linear);
                GL.TexParameterx(All.Texture2D, All.TextureWrapS, (int)All.ClampToEdge);
                GL.TexParameterx(All.Texture2D, All.TextureWrapT, (int)All.ClampToEdge);

                // The bitmap size comes from the quad's corners, x1 - x0 and y0 - y2, so the quad
                // must be given in the same vertex order as DrawText builds.
                var pSize = new Xamarin.Forms.Size(pPointer[2] - pPointer[0], pPointer[1] - pPointer[5]);

                Android.Graphics.Bitmap pBitmap = BytesToBmp(pBytes, (int)pSize.Width, (int)pSize.Height);

                // If either size is zero, the texture id stays cached but has no image data. Once
                // uploaded, the bitmap is not needed any more.
                if (pBitmap != null)
                {
                    GLUtils.TexImage2D((int)All.Texture2D, 0, pBitmap, 0);
                    pBitmap.Recycle();
                }
            }

            DrawCrcTexture(pCrcId, pPointer);
        }

        /// <summary>
        /// Draws a cached texture.
        /// </summary>
        /// <returns><c>true</c>, if crc texture was drawn, <c>false</c> if the input crcIds is incorrect.</returns>
        /// <param name="pCrcId">Crc identifier.</param>
        /// <param name="pPointer">Points.</param>
        public bool DrawCrcTexture(int pCrcId, float[] pPointer)
        {
            bool result = false;
            if (CachTextureCrc.ContainsKey(pCrcId))
            {
                var pTextureId = CachTextureCrc[pCrcId];
                DrawTexture(pTextureId, pPointer);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Draws the loader.
        /// </summary>
        public void DrawLoader()
        {
            GL.DepthMask(false);
            GL.Enable(All.Blend);
            GL.BlendFunc(All.SrcAlpha, All.OneMinusSrcAlpha);
            GL.PushMatrix();

            GL.MatrixMode(All.Modelview);

            GL.Enable(All.Texture2D);


            GL.BindTexture(All.Texture2D, textureIds[(int)Textures.opengl_icon]);

            // Enable states we want for the texture
            GL.EnableClientState(All.TextureCoordArray);
            GL.EnableClientState(All.VertexArray);
            GL.DisableClientState(All.ColorArray);
            GL.DisableClientState(All.CurrentColor);

            // Set the color to use for the texture quad itself.
            GL.Color4(1f, 1f, 1f, 1f);

            // The spinning icon's side equals half of the shorter controller dimension, and it
            // rotates 2 degrees per frame around the screen centre.
            float pRad = controllerWidth > controllerHeight ? controllerHeight / 2 : controllerWidth / 2;

            GL.Translate(controllerWidth / 2, controllerHeight / 2, 0);
            GL.Rotate(-loaderAlfa, 0, 0, 1);

            GL.VertexPointer(2, All.Float, 0, new float[] { -pRad / 2, pRad / 2, pRad / 2, pRad / 2, pRad / 2, -pRad / 2, -pRad / 2, -pRad / 2 });
            GL.TexCoordPointer(2, All.Float, 0, new float[] { 0, 1, 1, 1, 1, 0, 0, 0 });

            GL.DrawArrays(All.TriangleFan, 0, 4);

            GL.Disable(All.Texture2D);

            GL.PopMatrix();

            GL.Disable(All.Blend);

            loaderAlfa = (loaderAlfa + 2) % 360;
        }

        /// <summary>
        /// Draws the touch point.
        /// </summary>
        public void DrawTouchPoint()
        {
            GL.DepthMask(false);
            GL.Enable(All.Blend);
            GL.BlendFunc(All.SrcAlpha, All.OneMinusSrcAlpha);
            GL.PushMatrix();

            GL.MatrixMode(All.Modelview);

            GL.Enable(All.Texture2D);


            GL.BindTexture(All.Texture2D, textureIds[(int)Textures.Led_Red]);

            // Enable states we want for the texture
            GL.EnableClientState(All.TextureCoordArray);
            GL.EnableClientState(All.VertexArray);
            GL.DisableClientState(All.ColorArray);
            GL.DisableClientState(All.CurrentColor);

            // Set the color to use for the texture quad itself.
            GL.Color4(1f, 1f, 1f, _showTouchOpacity / 255f);

            float pXRad = 0.5905512f * this.Resources.DisplayMetrics.Xdpi;
            float pYRad = 0.5905512f * this.Resources.DisplayMetrics.Ydpi;
            // The mark starts at size zero at full opacity and grows as the opacity falls. Its
            // half-size is converted from pixels to controller units, where 0.5905512 times dpi is
            // 15 mm. Opacity drops by 7 each frame, so the mark lasts about 37 frames.
            int pXOffset = (int)(((pXRad - (pXRad * (_showTouchOpacity / 255f))) / zoom) / pixelsPerUnit);
            int pYOffset = (int)(((pYRad - (pYRad * (_showTouchOpacity / 255f))) / zoom) / pixelsPerUnit);

            GL.VertexPointer(2, All.Float, 0, new float[] { _showTouchX - pXOffset, _showTouchY + pYOffset,
                                                            _showTouchX + pXOffset, _showTouchY + pYOffset,
                                                            _showTouchX + pXOffset, _showTouchY - pYOffset,
                                                            _showTouchX - pXOffset, _showTouchY - pYOffset });

            GL.TexCoordPointer(2, All.Float, 0, new float[] { 0, 1, 1, 1, 1, 0, 0, 0 });

            GL.DrawArrays(All.TriangleFan, 0, 4);

            GL.Disable(All.Texture2D);

            GL.PopMatrix();

            GL.Disable(All.Blend);

            _showTouchOpacity -= 7;
        }

        /// <summary>
        /// Draws a matrix of points.
        /// </summary>
        /// <param name="points">Points.</param>
        /// <param name="colors">Colors cicle.</param>
        /// <param name="drawType">Draw type.</param>
        public void DrawGLMatrixCurrentColor(float[] points, byte[] colors, All drawType)
        {
            GL.DepthMask(false);
            GL.Enable(All.Blend);
            GL.BlendFunc(All.SrcAlpha, All.OneMinusSrcAlpha);
            GL.PushMatrix();

            GL.MatrixMode(All.Modelview);

            GL.DisableClientState(All.CurrentColor);
            GL.EnableClientState(All.ColorArray);
            GL.EnableClientState(All.VertexArray);

            GL.VertexPointer(2, All.Float, 0, points);
            GL.ColorPointer(4, All.UnsignedByte, 0, colors);
            GL.DrawArrays(drawType, 0, points.Length / 2);

            GL.PopMatrix();
            GL.Disable(All.Blend);
        }
        /// <summary>
        /// Draws a matrix of points.
        /// </summary>
        /// <param name="points">Points.</param>
        /// <param name="color">Color cicle.</param>
        /// <param name="drawType">Draw type.</param>
        /// <param name="penWidth">Pen width.</param>
        public void DrawGLMatrix(float[] points, Xamarin.Forms.Color color, All drawType, float penWidth = 1)
        {
            GL.DepthMask(false);
            GL.Enable(All.Blend);
            GL.BlendFunc(All.SrcAlpha, All.OneMinusSrcAlpha);
            GL.PushMatrix();

            GL.MatrixMode(All.Modelview);
            GL.DisableClientState(All.ColorArray);
            GL.EnableClientState(All.CurrentColor);
            GL.EnableClientState(All.VertexArray);

            if (drawType == All.LineLoop || drawType == All.LineStrip || drawType == All.Lines)
            {
                GL.Enable(All.LineSmooth);
                // The pen width is multiplied by zoom, because GL line width is in pixels and is
                // not affected by GL.Scale.
                GL.LineWidth(penWidth * zoom);
            }

            GL.VertexPointer(2, All.Float, 0, points);
            GL.Color4((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));

            GL.DrawArrays(drawType, 0, points.Length / 2);

            if (drawType == All.LineLoop || drawType == All.LineStrip || drawType == All.Lines)
            {
                GL.Disable(All.LineSmooth);
                GL.LineWidth(1);
            }

            GL.DisableClientState(All.CurrentColor);
            GL.EnableClientState(All.ColorArray);

            GL.PopMatrix();
            GL.Disable(All.Blend);
        }

        /// <summary>
        /// Creates the screen shot.
        /// </summary>
        public void CreateScreenShot()
        {
            int pixelCount = this.Width * this.Height;
            // ReadPixels writes four bytes per pixel into this unmanaged block. The block is freed
            // right after Marshal.Copy, so no pointer to it may be kept beyond this step.
            IntPtr ptr = Marshal.AllocHGlobal(pixelCount * 4);
            GL.ReadPixels(0, 0, this.Width, this.Height, All.Rgba, All.UnsignedByte, ptr);
            int[] pixels = new int[pixelCount];
            Marshal.Copy(ptr, pixels, 0, pixels.Length);
            Marshal.FreeHGlobal(ptr);

            Android.Graphics.Bitmap bitmap = Android.Graphics.Bitmap.CreateBitmap(Width, Height, Android.Graphics.Bitmap.Config.Argb8888);
            // GL.ReadPixels returns rows bottom-up, so the offset starts at the last row
            // (pixelCount - Width) and the stride is -Width, which flips the image vertically while
            // copying. For a 4x3 view, pixelCount is 12, the first row read lands at index 8 and
            // each following row steps back by 4.
            bitmap.SetPixels(pixels, pixelCount - Width, -Width, 0, 0, Width, Height);

            pixels = null;

            // CopyPixelsToBuffer and CopyPixelsFromBuffer further down both take this same
            // ShortBuffer. Rewind returns its position to zero before the copy back, otherwise the
            // write would start where the read ended.
            short[] sourceData = new short[pixelCount * 4];
            ShortBuffer sb = ShortBuffer.Wrap(sourceData);
            bitmap.CopyPixelsToBuffer(sb);
            // ReadPixels gave R, G, B, A bytes, which SetPixels took as ints in A, R, G, B order, so
            // red and blue traded places. An Argb8888 bitmap of Width x Height fills pixelCount * 2
            // of the pixelCount * 4 shorts, two a pixel: R and G, then B and A, low byte first. The
            // loop trades the low bytes of each pair back, so 0x2211, 0x4433 becomes 0x2233, 0x4411.
            for (int i = 0; i < pixelCount * 2; i += 2)
            {
                short color = sourceData[i];
                sourceData[i] = (short)((color & 0xFF00) | (sourceData[i + 1] & 0xFF));
                sourceData[i + 1] = (short)((sourceData[i + 1] & 0xFF00) | (color & 0xFF));
            }

            sb.Rewind();
            bitmap.CopyPixelsFromBuffer(sb);

            string appFolder = System.IO.Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).AbsolutePath, "Evteria");
            if (!System.IO.Directory.Exists(appFolder))
                System.IO.Directory.CreateDirectory(appFolder);

            string filename = $"Screenshot_{DateTime.Now.Ticks}.png";

            string path = System.IO.Path.Combine(appFolder, filename);

            using (var os = new System.IO.FileStream(path, System.IO.FileMode.Create))
            {
                bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 90, os);
                os.Flush();
                os.Close();
            }
        }

        /// <summary>
        /// Adds a static texture item with its coordinates to the building list.
        /// </summary>
        public void BuildingStaticTexture(Communication.Textures.Textures pTextures, float[] pPointer)
        {
            Delegator.BuildingList.Add(new DrawStaticTextureItem()
                                       
                                       {
                                           Textures = pTextures,
                                           Pointer = pPointer
                                       });
        }

        /// <summary>
        /// Gets the text size.
        /// </summary>
        /// <returns>The text size.</returns>
        /// <param name="pText">Text.</param>
        /// <param name="pTextSize">Text size.</param>
        public Size GetTextSize(string pText, float pTextSize)
        {
            Android.Text.TextPaint paint = new Android.Text.TextPaint();
            paint.SetStyle(Android.Graphics.Paint.Style.Fill);
            paint.TextSize = pTextSize;
            paint.AntiAlias = true;
            paint.TextAlign = Android.Graphics.Paint.Align.Left;

            return new Size(paint.MeasureText(pText), pTextSize);
        }

        /// <summary>
        /// Stores the text. 
        /// Takes its size from the cache or calcs it.
        /// </summary>
        /// <returns>The text size.</returns>
        /// <param name="pText">Text.</param>
        /// <param name="pTextLeft">Text left.</param>
        /// <param name="pTextTop">Text top.</param>
        /// <param name="pTextSize">Text size.</param>
        /// <param name="pTextColor">Text color.</param>
        /// <param name="pTextBackgroundColor">Text background color.</param>
        public Size BuildingText(string pText, float pTextLeft, float pTextTop, float pTextSize, Color pTextColor, Color pTextBackgroundColor)
        {
            // This runs on the builder thread, so it only measures the text and never creates a GL
            // texture. The size it returns is in unscaled units, while the cache is keyed by the
            // six-times size DrawText draws at; DrawText adds to the cache on the render thread,
            // so both take its lock.
            DefaultFontCacheItem font;
            lock (DefaultFontCache)
            {
                font = DefaultFontCache.GetFontTextureId(pText, pTextSize * 6, pTextColor);
            }

            if (font == null)
            {
                float pWidth = 0;
                float pHeight = 0;

                Android.Text.TextPaint paint = new Android.Text.TextPaint();
                paint.SetStyle(Android.Graphics.Paint.Style.Fill);
                paint.TextSize = pTextSize;
                paint.AntiAlias = true;
                paint.TextAlign = Android.Graphics.Paint.Align.Left;
                paint.SetARGB((int)(pTextColor.A * 255), (int)(pTextColor.R * 255), (int)(pTextColor.G * 255), (int)(pTextColor.B * 255));

                List<Rect> bounds = new List<Rect>();

                int gap = 0;

                foreach (var line in pText.Split('\n'))
                {
                    Rect timesbound = new Rect();
                    paint.GetTextBounds(line, 0, line.Length, timesbound);


                    //MeasureText в отличиe от GetTextBounds учитывает ширину последнего символа правильно (Например: y)
                    float tempWidth = paint.MeasureText(line);
                    float tempHeight = pTextSize + ((timesbound.Bottom > 0) ? timesbound.Bottom : 0) + gap;

                    pHeight += tempHeight;
                    bounds.Add(timesbound);

                    if (pWidth <= tempWidth)
                    {
                        pWidth = tempWidth;
                    }
                }

                font = new DefaultFontCacheItem()
                {
                    HeightL = pHeight,
                    WidthL = pWidth
                };
            }

            Delegator.BuildingList.Add(new DrawTextItem()
                                           {
                                               Text = pText,
                                               TextBackgroundColor = pTextBackgroundColor,
                                               TextColor = pTextColor,
                                               TextLeft = pTextLeft,
                                               TextSize = pTextSize,
                                               TextTop = pTextTop
                                           }
            );

            return new Xamarin.Forms.Size(font.WidthL, font.HeightL);
        }

        /// <summary>
        /// Stores a texture to be loaded from pBytes when it is not cached yet, 
        /// and stores the texture with pointers pPointer.
        /// </summary>
        /// <param name="pCrcId">Crc identifier.</param>
        /// <param name="pBytes">Bytes.</param>
        /// <param name="pPointer">Points.</param>
        public void BuildingCrcTextureWithLode(int pCrcId, byte[] pBytes, float[] pPointer)
        {
            // Image bytes are queued for upload only when the CRC has no cached texture yet.
            // BuildingCrcTexture then adds a draw item only if the CRC is already cached, so on
            // the first pass the load item draws the image itself.
            if (!CachTextureCrc.ContainsKey(pCrcId))
            {
                Delegator.BuildingList.Add(new DrawCrcTextureWithLodeItem()
                                               {
                                                   CrcId = pCrcId,
                                                   Bytes = pBytes,
                                                   Pointer = pPointer
                                               }
                );
            }

            BuildingCrcTexture(pCrcId, pPointer);
        }

        /// <summary>
        /// Stores textures data from cache with pointers pPointer.
        /// </summary>
        /// <returns>The crc texture.</returns>
        /// <param name="pCrcId">Crc identifier.</param>
        /// <param name="pPointer">Points.</param>
        public bool BuildingCrcTexture(int pCrcId, float[] pPointer)
        {
            bool result = false;
            if (CachTextureCrc.ContainsKey(pCrcId))
            {
                Delegator.BuildingList.Add(new DrawCrcTextureItem()
                                               {
                                                   CrcId = pCrcId,
                                                   Pointer = pPointer
                                               }
                );
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Stores points with their own colors.
        /// </summary>
        /// <param name="points">Points.</param>
        /// <param name="colors">Colors cicle.</param>
        /// <param name="drawType">Draw type.</param>
        public void BuildingGLMatrixCurrentColor(float[] points, byte[] colors, All drawType)
        {
            Delegator.BuildingList.Add(new DrawGLMatrixCurrentColorItem()
                                           {
                                               Points = points,
                                               Colors = colors,
                                               DrawType = drawType
                                           }
            );
        }

        /// <summary>
        /// Stores points with one color.
        /// </summary>
        /// <param name="points">Points.</param>
        /// <param name="color">Color cicle.</param>
        /// <param name="drawType">Draw type.</param>
        /// <param name="penWidth">Pen width.</param>
        public void BuildingGLMatrix(float[] points, Xamarin.Forms.Color color, All drawType, float penWidth = 1)
        {
            Delegator.BuildingList.Add(new DrawGLMatrixItem()
                                           {
                                               Points = points,
                                               Color = color,
                                               DrawType = drawType,
                                               PenWidth = penWidth
                                           }
            );
        }

        /// <summary>
        /// Loads bytes data as a binary image.
        /// </summary>
        /// <returns>The bitmap, or null if a size is zero.</returns>
        /// <param name="bmpBytes">Bmp bytes.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        internal static Android.Graphics.Bitmap BytesToBmp(byte[] bmpBytes, int width, int height)
        {
            Android.Graphics.Bitmap bitmap;
            if (width != 0 && height != 0)
            {
                Android.Graphics.Bitmap.Config conf = Android.Graphics.Bitmap.Config.Argb8888;
                bitmap = Android.Graphics.Bitmap.CreateBitmap(width, height, conf);
            }
            else
            {
                return null;
            }
            IntPtr ptr = bitmap.LockPixels();
            // The copy is capped at the smaller of the byte array and the bitmap's buffer, so
            // short input leaves the remaining pixels at zero and long input is cut off.
            int length = Math.Min(bmpBytes.Length, bitmap.RowBytes * bitmap.Height);
            Marshal.Copy(bmpBytes, 0, ptr, length);
            bitmap.UnlockPixels();
            return bitmap;
        }

        /// <summary>
        /// Requests a screenshot on the next rendered frame.
        /// </summary>
        internal void SaveScreenShot()
        {
            _screenshot = true;
        }
    }
}
