/*
 * Ninject bindings: requests for Ethernet resolve to EthernetDroid, and requests for ISQLite
 * resolve to SQLite_Android.
 */
using Ninject.Modules;
using Evteria.ComDriver;

namespace Evteria.Models
{
    public class EvteriaModule : NinjectModule
    {
        public override void Load()
        {
            Bind<Ethernet>().To<EthernetDroid>();
            Bind<Communication.ISQLite>().To<SQLite_Android>();
        }


    }
}
