// Stand-in replacement for the maker's Valmebex.Logger library: only the members this project calls.
using System;

namespace Valmebex.Logger
{
    public enum CommsType
    {
        Serial,
        Email,
        GSM
    }

    /// <summary>
    /// An EE memory address. Each logger family names its own addresses (XiLogEEMemoryLocations).
    /// </summary>
    public enum LoggerEEMemoryLocations
    {
    }

    public class LoggerException : Exception
    {
        public LoggerException(string strSiteDesc, string strMessage, object objResponse)
            : base(strSiteDesc + ": " + strMessage + " (" + objResponse + ")")
        {
        }
    }

    /// <summary>
    /// A value was read before the reply that carries it arrived.
    /// </summary>
    public class LoggerDataNotYetRetrievedException : Exception
    {
    }
}
