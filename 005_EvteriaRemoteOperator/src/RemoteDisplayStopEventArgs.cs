/*
 * Event data for a remote display stop: the reason and any related exception.
 */
using System;

namespace Evteria.RemoteOperator
{
    public class RemoteDisplayStopEventArgs : EventArgs
    {
        public Exception Exception;
        public StopReason StopReason;
    }
}
