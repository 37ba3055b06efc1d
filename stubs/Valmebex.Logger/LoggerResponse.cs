// Stand-in replacement for the maker's Valmebex.Logger library: only the members this project calls.
using System;

namespace Valmebex.Logger
{
    /// <summary>
    /// One kind of reply: the last one parsed and the handlers raised for each new one.
    /// </summary>
    public class LoggerResponse
    {
        /// <summary>
        /// Null until this reply has been received.
        /// </summary>
        public LoggerResponseEventArgs LastResponseEventArgs { get; protected internal set; }

        /// <summary>
        /// Invoked dynamically with (logger, parsed args), so handlers of any matching delegate
        /// type can be combined here.
        /// </summary>
        public Delegate OnLoggerResponseReceivedHandler { get; set; }
    }

    public class LoggerResponseEventArgs : EventArgs
    {
        /// <summary>
        /// A shallow copy of the same runtime type.
        /// </summary>
        public virtual object Clone()
        {
            return MemberwiseClone();
        }
    }

    public interface ILoggerResponseEventArgs
    {
        bool ParseResponse(LoggerResponseEventArgs objLoggerResponseEventArgs, Logger objLogger);
        void Clear();
    }

    public enum LoggerResponseError
    {
        OK,
        Error
    }
}
