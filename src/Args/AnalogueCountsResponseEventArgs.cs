using System;
using System.Globalization;
using Valmebex.Logger.Text;

namespace Valmebex.Logger.XiLog.HW.Args
{
    /// <summary>
    /// A single count from an MBC, ABC, AVAL, ACAL or ACCNF reply: the first parameter.
    /// Zero until parsed and after Clear.
    /// </summary>
    public class AnalogueCountsResponseEventArgs : TextLoggerResponseEventArgs, ILoggerResponseEventArgs
    {
        private int m_Value = 0;

        public AnalogueCountsResponseEventArgs()
            : base(null)
        {
        }

        public AnalogueCountsResponseEventArgs(TextLoggerResponseEventArgs obj)
            : base(obj)
        {
        }

        public int Value
        {
            get { return m_Value; }
        }

        #region ILoggerResponseEventArgs Members

        /// <summary>
        /// False when the reply has no parameter; a non-integer first parameter throws.
        /// </summary>
        bool ILoggerResponseEventArgs.ParseResponse(LoggerResponseEventArgs obj, Logger objLogger)
        {
            TextLoggerResponseEventArgs txtObj = obj as TextLoggerResponseEventArgs;
            if (txtObj == null || txtObj.Parameters.Length == 0)
                return false;

            m_Value = int.Parse(txtObj.Parameters[0].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
            return true;
        }

        void ILoggerResponseEventArgs.Clear()
        {
            m_Value = 0;
        }

        #endregion
    }
}
