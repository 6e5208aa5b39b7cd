/*
 * Holds process-wide connection state as static properties, so every caller shares one PLC,
 * presenter and set of display options. PLCDrawer reads Plc, RunPlayer and RefreshTime here and
 * writes ConnectionStatus from its drawing loop.
 */
using System;
using Communication;
using Evteria.ComDriver;

namespace Evteria.RemoteOperator.DT {
    public class ConnectData {
        public static PLC Plc { get; set; }
        public static Ethernet Ethernet { set; get; }
        public static Presenter Presenter { set; get; }
        public static string OPLCModel { set; get; }

        public static string PlcNickName {
            set;
            get;
        }

        public static DateTime? StartConnection {
            set;
            get;
        }

        public static string ConnectionStatus { set; get; }

        public static bool ViewOnly { set; get; }

        public static bool RunPlayer { get; set; }
        public static bool PlaySound { get; set; }
        public static bool ShowTouch { get; set; }
        /// <summary>
        /// The drawing loop in PLCDrawer reads this as seconds per pass.
        /// </summary>
        public static int RefreshTime { get; set; }
    }
}
