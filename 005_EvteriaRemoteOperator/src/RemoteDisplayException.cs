/*
 * Exception that carries an eRemotePlcException code with its message, so callers can branch on
 * the kind of failure, such as an unsupported model or bad config XML.
 */
using System;

using Evteria.RemoteAccess.Portable;
using Evteria.RemoteAccess.Portable.Resources;


namespace Evteria.RemoteOperator
{
    public class RemoteDisplayException : Exception
    {
        private eRemotePlcException _errCode;
        public RemoteDisplayException(String pExceptionMsg, eRemotePlcException pErrCode) : base(pExceptionMsg)
	    {
            _errCode = pErrCode;
	    }
        public eRemotePlcException ErrorCode { get { return _errCode; } }
    }
}
