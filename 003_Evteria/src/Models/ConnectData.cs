/*
 * Holds connection objects and settings in static properties, so every part of the app reads and
 * writes one shared set of values without passing an instance around.
 */
using System;
using Evteria.ComDriver;
using Evteria.RemoteOperator;

namespace Evteria.Models
{
    public class ConnectData
    {
        public static PLC Plc { get; set; }
        public static Ethernet Ethernet { get; set; }
        public static Presenter Presenter { get; set; }
        public static string OPLCModel { get; set; }
        public static string PlcNickName { get; set; }
        /// <summary>
        /// Nullable, so it stays null until a start time is assigned.
        /// </summary>
        public static DateTime? StartConnection { get; set; }
        public static string ConnectionStatus { get; set; }
        public static bool ViewOnly { get; set; }
        public static bool RunPlayer { get; set; }
        public static bool PlaySound { get; set; }
        public static bool ShowTouch { get; set; }
        /// <summary>
        /// Stays 0 until something assigns it.
        /// </summary>
        public static int RefreshTime { get; set; }
    }
}
