// Stand-in replacement for the maker's Valmebex.Logger.XiLog library (the XiLog family base):
// only the members that this project calls, written from its callers.
using System;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Valmebex.Logger.Text;

namespace Valmebex.Logger.XiLog
{
    /// <summary>
    /// The XiLog family: connect, memory access, the site name, notes, commissioning mode, clock,
    /// message receive time and signal test. Text settings are sent quoted: NAME="...".
    /// </summary>
    public abstract class XiLogBaseLogger : TextLogger
    {
        protected XiLogBaseLogger(CommsType eCommsType) : base(eCommsType)
        {
            AddResponse("NAME", XiLogBaseCommandFlags.SiteDescriptionResponse, "Site Description", typeof(StringResponseEventArgs));
            AddResponse("ACAL", XiLogBaseCommandFlags.ZeroCommand, "Zero", typeof(StringResponseEventArgs));
            AddResponse("NOTES", XiLogBaseCommandFlags.LoggerNotes, "Notes", typeof(StringResponseEventArgs));
            AddResponse("COMM", XiLogBaseCommandFlags.CommissioningMode, "Commissioning Mode", typeof(StringResponseEventArgs));
            AddResponse("DT", XiLogBaseCommandFlags.LoggerDateTime, "Date Time", typeof(StringResponseEventArgs));
            AddResponse("MRT", XiLogBaseCommandFlags.MessageReceiveTime, "Message Receive Time", typeof(MessageReceiveTimeResponseEventArgs));
            AddResponse("ST", XiLogBaseCommandFlags.SignalTest, "Signal Test", typeof(StringResponseEventArgs));
        }

        private XiLogBaseLoggerCommandBuilder Builder
        {
            get { return (XiLogBaseLoggerCommandBuilder)m_objLoggerCommandBuilder; }
        }

        /// <summary>
        /// Opens the port, wakes the logger and reads the logger information.
        /// </summary>
        public override bool Connect(IWin32Window owner, int iPortNo)
        {
            if (!base.Connect(owner, iPortNo)) return false;
            if (!IsSerial) return true;
            return SendLoggerWakeUpEx()
                && SendCommand(Builder.QueryLoggerInformationCommand(), (Enum)TextLoggerCommandFlags.LoggerInformation);
        }

        protected TextLoggerResponse GetXiLogBaseResponse(Enum eFlag)
        {
            return GetTextResponse(eFlag);
        }

        protected abstract int GetAnalogueChannelCount();
        protected abstract int GetDigitalChannelCount();
        protected int NumAnalogueChannels { get { return GetAnalogueChannelCount(); } }
        protected int NumDigitalChannels { get { return GetDigitalChannelCount(); } }

        /// <summary>
        /// Starts a signal test: "ST=initial delay,sample interval,samples" in seconds. The total
        /// time of the test is handed back.
        /// </summary>
        public virtual bool SignalTest(ref TimeSpan tsInitialDelay, ref TimeSpan tsSampleInterval, ref int iMaxSamples, ref TimeSpan tsTotalTimeForTest)
        {
            tsTotalTimeForTest = tsInitialDelay + TimeSpan.FromTicks(tsSampleInterval.Ticks * iMaxSamples);
            string cmd = string.Format("ST={0},{1},{2}", (int)tsInitialDelay.TotalSeconds, (int)tsSampleInterval.TotalSeconds, iMaxSamples);
            return SendCommand(cmd, (Enum)XiLogBaseCommandFlags.SignalTest);
        }

        private string Query(string strCommand, Enum eFlag)
        {
            if (!SendCommand(strCommand, eFlag)) return "";
            return ((StringResponseEventArgs)GetTextResponse(eFlag).LastResponseEventArgs).Value;
        }

        public string GetLoggerName()
        {
            return Query("NAME", XiLogBaseCommandFlags.SiteDescriptionResponse);
        }

        public void SetLoggerName(string strName)
        {
            SendCommand("NAME=\"" + strName + "\"", (Enum)XiLogBaseCommandFlags.SiteDescriptionResponse);
        }

        public string GetLoggerNotes()
        {
            return Query("NOTES", XiLogBaseCommandFlags.LoggerNotes);
        }

        public void SetLoggerNotes(string strNotes)
        {
            SendCommand("NOTES=\"" + strNotes + "\"", (Enum)XiLogBaseCommandFlags.LoggerNotes);
        }

        public bool GetCommissioningMode()
        {
            return Query("COMM", XiLogBaseCommandFlags.CommissioningMode) == "1";
        }

        public void SetCommissioningMode(bool bOn)
        {
            SendCommand("COMM=" + (bOn ? "1" : "0"), (Enum)XiLogBaseCommandFlags.CommissioningMode);
        }

        /// <summary>
        /// The logger's clock, "!DT=dd/MM/yy,HH:mm:ss"; MinValue when it did not answer.
        /// </summary>
        public DateTime GetLoggerDateTime()
        {
            string strValue = Query("DT", XiLogBaseCommandFlags.LoggerDateTime);
            if (strValue.Length == 0) return DateTime.MinValue;
            return DateTime.ParseExact(strValue, "dd/MM/yy,HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// On a failed query the time is MaxValue and disabled.
        /// </summary>
        public bool GetMessageReceiveTime(out TimeSpan tsReceiveTime, out bool bEnabled)
        {
            tsReceiveTime = TimeSpan.MaxValue;
            bEnabled = false;
            if (!SendCommand("MRT", (Enum)XiLogBaseCommandFlags.MessageReceiveTime)) return false;
            MessageReceiveTimeResponseEventArgs args = (MessageReceiveTimeResponseEventArgs)GetTextResponse(XiLogBaseCommandFlags.MessageReceiveTime).LastResponseEventArgs;
            tsReceiveTime = args.ReceiveTime;
            bEnabled = args.Enabled;
            return true;
        }

        public void SetMessageReceiveTime(TimeSpan tsReceiveTime, bool bEnabled)
        {
            SendCommand("MRT=" + XiLogBaseLoggerCommandBuilder.TimeParameter(tsReceiveTime, bEnabled), (Enum)XiLogBaseCommandFlags.MessageReceiveTime);
        }

        protected virtual bool WriteMemory(uint iAddress, int iDataLength, int iRAMPage, byte[] arData)
        {
            return SendCommand(Builder.SetRAMMemoryCommand(iAddress, iDataLength, iRAMPage, arData), (Enum)TextLoggerCommandFlags.WriteMemory);
        }

        /// <summary>
        /// Null when the read failed.
        /// </summary>
        protected virtual byte[] ReadMemory(uint iAddress, int iDataLength, int iRAMPage)
        {
            if (!SendCommand(Builder.QueryRAMMemoryCommand(iAddress, iDataLength, iRAMPage), (Enum)TextLoggerCommandFlags.ReadMemory)) return null;
            return ((MemReadResponseEventArgs)GetTextResponse(TextLoggerCommandFlags.ReadMemory).LastResponseEventArgs).Buffer;
        }

        /// <summary>
        /// Reads EE bytes; the build-options word answers as the build-options response. A failed
        /// read throws.
        /// </summary>
        private byte[] ReadEE(XiLogEEMemoryLocations eAddress, int iLength)
        {
            Enum eFlag = eAddress == XiLogEEMemoryLocations.HardwareBuildOptions
                ? TextLoggerCommandFlags.LoggerBuildOptions : TextLoggerCommandFlags.ReadEEMemory;
            string cmd = Builder.QueryEEMemoryCommand((LoggerEEMemoryLocations)eAddress, iLength);
            if (!SendCommand(cmd, eFlag)) throw new TextLoggerException(((ILogger)this).SiteDesc, "EE read failed", cmd);
            return ((MemReadResponseEventArgs)GetTextResponse(eFlag).LastResponseEventArgs).Buffer;
        }

        private bool WriteEE(XiLogEEMemoryLocations eAddress, byte[] arData)
        {
            return SendCommand(Builder.SetEEMemoryCommand((LoggerEEMemoryLocations)eAddress, arData.Length, arData), (Enum)TextLoggerCommandFlags.WriteEEMemory);
        }

        /// <summary>
        /// The text ends at the first NUL or, when asked, the first unprintable character.
        /// </summary>
        protected string ReadEEString(XiLogEEMemoryLocations eAddress, int iMaxLength, bool bCheckForPrintableChars)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in ReadEE(eAddress, iMaxLength))
            {
                if (b == 0 || (bCheckForPrintableChars && (b < 0x20 || b > 0x7E))) break;
                sb.Append((char)b);
            }
            return sb.ToString();
        }

        protected byte ReadEEByte(XiLogEEMemoryLocations eAddress)
        {
            return ReadEE(eAddress, 1)[0];
        }

        /// <summary>
        /// Words are stored low byte first.
        /// </summary>
        protected ushort ReadEEWord(XiLogEEMemoryLocations eAddress)
        {
            byte[] b = ReadEE(eAddress, 2);
            return (ushort)(b[0] | b[1] << 8);
        }

        protected uint ReadEEDWord(XiLogEEMemoryLocations eAddress)
        {
            byte[] b = ReadEE(eAddress, 4);
            return (uint)(b[0] | b[1] << 8 | b[2] << 16 | b[3] << 24);
        }

        /// <summary>
        /// Writes the text padded with NULs to iMaxLength, cut there when longer.
        /// </summary>
        protected bool WriteEEString(XiLogEEMemoryLocations eAddress, int iMaxLength, string strValue)
        {
            byte[] data = new byte[iMaxLength];
            byte[] text = Encoding.ASCII.GetBytes(strValue);
            Array.Copy(text, data, Math.Min(text.Length, iMaxLength));
            return WriteEE(eAddress, data);
        }

        protected bool WriteEEByte(XiLogEEMemoryLocations eAddress, byte bValue)
        {
            return WriteEE(eAddress, new byte[] { bValue });
        }

        protected bool WriteEEWord(XiLogEEMemoryLocations eAddress, ushort iValue)
        {
            return WriteEE(eAddress, new byte[] { (byte)iValue, (byte)(iValue >> 8) });
        }

        protected bool WriteEEDWord(XiLogEEMemoryLocations eAddress, uint iValue)
        {
            return WriteEE(eAddress, new byte[] { (byte)iValue, (byte)(iValue >> 8), (byte)(iValue >> 16), (byte)(iValue >> 24) });
        }
    }
}
