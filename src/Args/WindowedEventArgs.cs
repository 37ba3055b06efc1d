/*
 * Turns a text reply from the logger into three read-only values: an analogue flag, a board type
 * and a Triggers set. ParseResponse fills them from a TextLoggerResponseEventArgs, and Clear puts
 * them back to empty defaults so one instance can be reused.
 */
using System;
using Valmebex.Logger.XiLog.HW;
using Valmebex.Logger.XiLog.HW.Properties;
using Valmebex.Logger.Text;
using Valmebex.Logger;

namespace Valmebex.Logger.XiLog.HW.Args
{
    public class WindowedEventArgs : TextLoggerResponseEventArgs, ILoggerResponseEventArgs
    {
        private bool m_IsAnalogue;
        private BoardProperties.BoardType m_Board;
        private Triggers m_Triggers = new Triggers();

        public WindowedEventArgs()
            : base(null)
        {

        }

        public WindowedEventArgs(TextLoggerResponseEventArgs obj)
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

        public bool ParseResponse(LoggerResponseEventArgs obj, Logger objLogger)
        {
            TextLoggerResponseEventArgs txtObj = obj as TextLoggerResponseEventArgs;
            // Any other response type is refused before any field changes.
            if (txtObj == null)
                return false;

            // The response is upper-cased, so the test ignores case.
            string response = txtObj.TextResponse;
            m_IsAnalogue = false;
            if (response.ToUpper().IndexOf("DETA") != -1)
                m_IsAnalogue = true;

            m_Board = BoardProperties.GetBoardType(response);

            // Only the text after the first '=' goes to Triggers; for example "X=1,2" gives i = 1
            // and "=1,2", which the trim turns into "1,2". With no '=', or one at position 0, the
            // result is false, though IsAnalogue and Board have already been set.
            int i = response.IndexOf("=");
            if (i > 0)
            {
                m_Triggers.Parse(response.Substring(i).Trim('='));
                return true;
            }
            return false;
        }

        public void Clear()
        {
            m_Triggers = new Triggers();
            m_IsAnalogue = false;
            m_Board = BoardProperties.BoardType.Ignore;
        }

        #endregion
    }
}
