/*
 * Rectangular key area on the operator panel. HitTest tells whether a point lies inside the
 * rectangle, and GetToolTip builds a label from KeyID using a fixed table that maps IDs 40 to 72
 * to key names.
 */
using System;

namespace Evteria.RemoteOperator
{
    public class Key
    {
        #region Methods
        /// <summary>
        /// Determines if the passed coordinates are within this key.
        /// </summary>
        /// <param name="x">Passed x coordinate.</param>
        /// <param name="y">Passed y coordinate.</param>
        /// <returns>True within this key, false otherwise.</returns>
        internal Boolean HitTest(int x, int y)
        {
            // The left and top edges count as inside, while the right and bottom edges do not:
            // with Left 10 and Width 20, x of 10 to 29 hits and x of 30 misses. A zero or negative
            // Width or Height never hits.
            if (x >= this.Left && x < this.Left + this.Width && y >= this.Top && y < this.Top + this.Height)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        internal string GetToolTip()
        {
            // KeyID is printed in decimal after the name, so ID 53 gives "ENTER - SB 53". An
            // unknown ID such as 99 gives " - SB 99" with an empty name.
            return getKeyName() + " - SB " + KeyID;
        }

        private string getKeyName()
        {
            // Any ID outside 40 to 72 falls to the default case and yields an empty name rather
            // than an error.
            switch (KeyID)
            {
                case 40:
                    return "Key #0";
                case 41:
                    return "Key #1";
                case 42:
                    return "Key #2";
                case 43:
                    return "Key #3";
                case 44:
                    return "Key #4";
                case 45:
                    return "Key #5";
                case 46:
                    return "Key #6";
                case 47:
                    return "Key #7";
                case 48:
                    return "Key #8";
                case 49:
                    return "Key #9";
                case 50:
                    return "Key (+/-)"; 
                case 51:
                    return "Key Left Arrow";
                case 52:
                    return "Key Right Arrow";
                case 53:
                    return "ENTER";
                case 54:
                    return "INFO";
                case 55:
                    return "Key Up Arrow";
                case 56:
                    return "Key Down Arrow";
                case 57:
                    return "ESCAPE";
                case 58:
                    return "F1";
                case 59:
                    return "F2";
                case 60:
                    return "F3";
                case 61:
                    return "F4";
                case 62:
                    return "F5";
                case 63:
                    return "F6";
                case 64:
                    return "F7";
                case 65:
                    return "F8";
                case 66:
                    return "F9";
                case 67:
                    return "F10";
                case 68:
                    return "F11";
                case 69:
                    return "F12";
                case 70:
                    return "F13";
                case 71:
                    return "F14";
                case 72:
                    return "F15";
                default:
                    return "";

            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Public setters and the implicit parameterless constructor let XmlSerializer build these
        /// when RemotePLC's Keys list is read from the config XML.
        /// </summary>
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int KeyID { get; set; }
        #endregion
    }
}
