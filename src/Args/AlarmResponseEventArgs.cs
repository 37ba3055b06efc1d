using System;
using Valmebex.Logger.Text;

namespace Valmebex.Logger.XiLog.HW.Args
{
    /// <summary>
    /// ALARM reply. It holds nothing beyond the reply text and parameters of the base class.
    /// </summary>
    public class AlarmResponseEventArgs : TextLoggerResponseEventArgs, ILoggerResponseEventArgs
    {
        public AlarmResponseEventArgs()
            : base(null)
        {
        }

        public AlarmResponseEventArgs(TextLoggerResponseEventArgs obj)
            : base(obj)
        {
        }

        #region ILoggerResponseEventArgs Members

        /// <summary>
        /// True for any text reply.
        /// </summary>
        bool ILoggerResponseEventArgs.ParseResponse(LoggerResponseEventArgs obj, Logger objLogger)
        {
            return obj is TextLoggerResponseEventArgs;
        }

        void ILoggerResponseEventArgs.Clear()
        {
        }

        #endregion
    }
}
