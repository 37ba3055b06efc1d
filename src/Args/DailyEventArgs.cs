using System;
using Valmebex.Logger.XiLog.HW.Properties;
using Valmebex.Logger.Text;

namespace Valmebex.Logger.XiLog.HW.Args
{
    /// <summary>
    /// Daily event trigger reply (ETA/ETD): the triggers, the analogue flag and the board.
    /// </summary>
    public class DailyEventArgs : TextLoggerResponseEventArgs, ILoggerResponseEventArgs
    {
        private bool m_IsAnalogue;
        private BoardProperties.BoardType m_Board;
        private Triggers m_Triggers = new Triggers();

        public DailyEventArgs()
            : base(null)
        {
        }

        public DailyEventArgs(TextLoggerResponseEventArgs obj)
            : base(obj)
        {
        }

        public Triggers Triggers
        {
            get { return m_Triggers; }
        }

        public bool IsAnalogue
        {
            get { return m_IsAnalogue; }
        }

        public BoardProperties.BoardType Board
        {
            get { return m_Board; }
        }

        #region ILoggerResponseEventArgs Members

        /// <summary>
        /// Returns false if the response is not text or has no '='. Otherwise it sets the analogue
        /// flag and board type, then parses the triggers that follow the first '='.
        /// </summary>
        public bool ParseResponse(LoggerResponseEventArgs obj, Logger objLogger)
        {
            TextLoggerResponseEventArgs txtObj = obj as TextLoggerResponseEventArgs;
            if (txtObj == null)
                return false;

            string response = txtObj.TextResponse;
            m_IsAnalogue = response.ToUpper().IndexOf("ETA") != -1;
            m_Board = BoardProperties.GetBoardType(response);

            int i = response.IndexOf("=");
            if (i > 0)
            {
                m_Triggers.Parse(response.Substring(i + 1));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resets to the same state as a new instance, with the board type set to Ignore.
        /// </summary>
        public void Clear()
        {
            m_Triggers = new Triggers();
            m_IsAnalogue = false;
            m_Board = BoardProperties.BoardType.Ignore;
        }

        #endregion
    }
}
