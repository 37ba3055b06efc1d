// Stand-in replacement for the maker's Valmebex.Logger.XiLog library: only the members this project calls.
using System;
using System.Globalization;
using System.Text;

namespace Valmebex.Logger.XiLog
{
    /// <summary>
    /// Command texts of the XiLog family. Memory addresses are hex, lengths decimal, data hex:
    /// "RE=0040,2", "WE=0040,2,0300", "RR=page,addr,len", "WR=page,addr,len,data".
    /// </summary>
    public class XiLogBaseLoggerCommandBuilder : LoggerCommandBuilder
    {
        public XiLogBaseLoggerCommandBuilder(Logger objLogger) : base(objLogger)
        {
        }

        public virtual string QueryEEMemoryCommand(LoggerEEMemoryLocations eAddress, int iDataLength)
        {
            return string.Format("RE={0:X4},{1}", (int)eAddress, iDataLength);
        }

        public virtual string SetEEMemoryCommand(LoggerEEMemoryLocations eAddress, int iDataLength, byte[] arData)
        {
            return string.Format("WE={0:X4},{1},{2}", (int)eAddress, iDataLength, Hex(arData, iDataLength));
        }

        public virtual string QueryRAMMemoryCommand(uint iAddress, int iDataLength, int iRAMPage)
        {
            return string.Format("RR={0},{1:X4},{2}", iRAMPage, iAddress, iDataLength);
        }

        public virtual string SetRAMMemoryCommand(uint iAddress, int iDataLength, int iRAMPage, byte[] arData)
        {
            return string.Format("WR={0},{1:X4},{2},{3}", iRAMPage, iAddress, iDataLength, Hex(arData, iDataLength));
        }

        private static string Hex(byte[] arData, int iDataLength)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < iDataLength; i++) sb.Append(arData[i].ToString("X2"));
            return sb.ToString();
        }

        public virtual string ResetCommand()
        {
            return "RESET";
        }

        public string QueryLoggerInformationCommand()
        {
            return "ID";
        }

        public string QueryMessageTransmitTimeCommand()
        {
            return "MTT";
        }

        public string SetMessageTransmitTimeCommand(TimeSpan tsTime, bool bEnabled)
        {
            return "MTT=" + TimeParameter(tsTime, bEnabled);
        }

        /// <summary>
        /// A message time goes out as "HH:mm,1" (time of day, enabled flag).
        /// </summary>
        internal static string TimeParameter(TimeSpan tsTime, bool bEnabled)
        {
            return string.Format("{0:00}:{1:00},{2}", tsTime.Hours, tsTime.Minutes, bEnabled ? 1 : 0);
        }

        protected string TextLoggerParameter(DateTime value, string strFormat)
        {
            return value.ToString(strFormat, CultureInfo.InvariantCulture);
        }
    }
}
