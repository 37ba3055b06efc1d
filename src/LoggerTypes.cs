/*
 * Builds a list holding one LoggerType for each value of LoggerType.LoggerTypeEnum and exposes it
 * for enumeration or as an array.
 */
#region

using System;
using System.Collections;
using Valmebex.Logger.XiLog.HW.Utilities;

#endregion

namespace Valmebex.Logger.XiLog.HW
{
    // ******************************************************************************

    public class LoggerTypes : IEnumerable
    {
        private readonly ArrayList m_LoggerTypes = new ArrayList();

        /// <summary>
        ///  Constructor
        /// </summary>
        public LoggerTypes()
        {
            Type type = typeof (LoggerType.LoggerTypeEnum);
            // Enum.GetValues returns the values sorted by numeric value, not by declaration order.
            // A value added to the enum shows up here with no other change.
            foreach (LoggerType.LoggerTypeEnum loggertype in Enum.GetValues(type))
            {
                m_LoggerTypes.Add(new LoggerType(loggertype));
            }
        }

        #region IEnumerable Members

        /// <summary>
        /// GetEnumerator
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        {
            return new Enumerator(m_LoggerTypes);
        }

        #endregion

        /// <summary>
        /// XiLogTypes
        /// </summary>
        public LoggerType[] XiLogTypes
        {
            // ToArray creates a new array on each call, so changing the array does not alter the
            // list.
            get { return (LoggerType[]) m_LoggerTypes.ToArray(typeof (LoggerType)); }
        }
    } // LoggerTypes
}
