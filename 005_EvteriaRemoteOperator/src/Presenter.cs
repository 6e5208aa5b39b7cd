using Evteria.ComDriver;

namespace Evteria.RemoteOperator
{
    public abstract class Presenter
    {
        #region Fields
        public MouseEvent MouseEvent;
        public KeyEvent KeyEvent;
        /// <summary>
        /// Set by the public entry points and never cleared, so once set every
        /// later sendInputEvents pass checks both events.
        /// </summary>
        protected bool _hasInputEvents;
        #endregion

        #region Protected Functions
        public abstract void Redraw();
        public abstract void Dispose();
        public abstract void CreateCacheFileFromPLC();
        public abstract void RefreshScreen();
        public abstract bool HasMatchingCacheFile();

        public void Clear()
        {
        }

        /// <summary>
        /// Called when a mouse or key event is identified.
        /// </summary>
        public void SendInputEvents()
        {
            this._hasInputEvents = true;
        }

        protected void sendInputEvents()
        {
            if (_hasInputEvents)
            {
                // MouseEvent and KeyEvent must be assigned before events are flagged, or this
                // throws.
                if (MouseEvent.ButtonStatus == Utils.en_MouseEvent.MouseDown)
                {
                    // Touch command: "TP" then X and Y as four-digit uppercase hex, e.g. (300, 16)
                    // becomes "TP012C0010".
                    Plc.SendString("TP" + MouseEvent.X.ToString("X").PadLeft(4, Constants.ZERO_CHAR) + MouseEvent.Y.ToString("X").PadLeft(4, Constants.ZERO_CHAR));
                }
                else if (MouseEvent.ButtonStatus == Utils.en_MouseEvent.MouseUp)
                {
                    Plc.SendString("TP" + MouseEvent.X.ToString("X").PadLeft(4, Constants.ZERO_CHAR) + MouseEvent.Y.ToString("X").PadLeft(4, Constants.ZERO_CHAR));
                    // Reset before sending the release marker so the release is sent once, not on
                    // every pass.
                    MouseEvent.ButtonStatus = Utils.en_MouseEvent.None;
                    Plc.SendString("TPFFFFFFFF");
                }

                if (KeyEvent.NeedToBeSent)
                {
                    // Cleared before sending so a failing send is not retried on the next pass.
                    KeyEvent.NeedToBeSent = false;
                    sendKey(KeyEvent.KeyID);
                }
            }
        }

        /// <summary>
        /// Called to send a key event regarding button presses on the Hmi buttons panel.
        /// </summary>
        /// <param name="KeyID">Enumeration identifying the key that is pressed.</param>
        public void SendKey(int KeyID)
        {
            // Only queues the key; the actual send happens later in sendInputEvents.
            this._hasInputEvents = true;
            KeyEvent.NeedToBeSent = true;
            KeyEvent.KeyID = KeyID;
        }

        protected void sendKey(int keyID)
        {
            // Two-digit hex key code, e.g. 53 becomes "KB35"; IDs above 255 produce more digits.
            Plc.SendString("KB" + keyID.ToString("X").PadLeft(2, Constants.ZERO_CHAR));
        }
        #endregion

        public PLC Plc { get; set; }

        public RemotePLC RemotePLC { get; set; }

        public Drawer Drawer { get; set; }

        public bool RemoteDisplayUseCacheFile { get; set; }
    }
}
