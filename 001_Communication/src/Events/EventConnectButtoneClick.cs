/*
 * Event arguments that carry the address and port as entered text, plus a flag for whether to
 * connect, all set by the constructor.
 */
using System;

namespace Communication.Events
{
    public class EventConnectButtoneClick : EventArgs
    {
        public string Ip
        {
            get;
            set;
        }

        /// <summary>
        /// The port is kept as a string and is not parsed or checked here.
        /// </summary>
        public string Port
        {
            get;
            set;
        }

        public bool Connect
        {
            get;
            set;
        }

        public EventConnectButtoneClick(string pIp, string pPort, bool pConnect)
        {
            this.Ip = pIp;
            this.Port = pPort;
            this.Connect = pConnect;
        }
    }
}
