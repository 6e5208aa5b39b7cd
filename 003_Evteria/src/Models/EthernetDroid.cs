using Evteria.ComDriver;

namespace Evteria.Models
{
    /// <summary>
    /// The app's TCP channel to a controller: the library's Ethernet channel, made with the
    /// retries and the timeout (in milliseconds) of the controller's entry.
    /// </summary>
    public class EthernetDroid : Ethernet
    {
        public EthernetDroid(string ip, int port, EthProtocol protocol, int retries, int timeOut)
            : base(ip, port, protocol, retries, timeOut)
        {
        }
    }
}
