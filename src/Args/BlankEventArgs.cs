/*
 * Reads a blanked flag from the first parameter of a text response and exposes it through Blanked.
 * Parse errors are thrown again with the raw response appended.
 */
#region

using System;
using Valmebex.Logger;
using Valmebex.Logger.Text;

#endregion

namespace Valmebex.Logger.XiLog.HW.Args
{
    public class BlankEventArgs : TextLoggerResponseEventArgs, ILoggerResponseEventArgs
    {
        private bool m_blnBlanked;

        public bool Blanked
        {
            get { return m_blnBlanked; }
        }

        public BlankEventArgs() : base(null)
        {
        }

        #region ILoggerResponseEventArgs Members

        public BlankEventArgs(TextLoggerResponseEventArgs obj) : base(obj)
        {
        }

        void ILoggerResponseEventArgs.Clear()
        {
        }

        bool ILoggerResponseEventArgs.ParseResponse(LoggerResponseEventArgs objLoggerResponseEventArgs, Logger objLogger)
        {
            var objArgs = objLoggerResponseEventArgs as TextLoggerResponseEventArgs;

            try
            {
                // The parameter is read as an integer and then as a bool, so "0" gives false and
                // any other integer, such as "2", gives true. Text that is not an integer, or a
                // missing parameter, ends up in the catch.
                m_blnBlanked = Convert.ToBoolean(Convert.ToInt32(objArgs.Parameters[0]));
            }
            catch (Exception e)
            {
                throw new Exception(e.Message + "\r\n" + objArgs.TextResponse);
            }
            // The parse result is the flag itself, so a successful parse of "0" returns false.
            return m_blnBlanked;
        }

        #endregion
    }
}
