// Stand-in replacement for the maker's Valmebex.Logger.Text library (the text-protocol logger layer):
// only the members that this project calls, written from its callers.
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Threading;
using Valmebex.SerialComms;

namespace Valmebex.Logger.Text
{
    /// <summary>
    /// A logger that speaks a line protocol: a command goes out as the transmit prefix, the command
    /// and CR; the reply line is parsed into the args type registered for the command's flag.
    /// </summary>
    public abstract class TextLogger : Logger
    {
        /// <summary>
        /// Responses keyed by the flag's number, so a flag of any of the flag enums finds its entry.
        /// </summary>
        protected class ResponseTable : Hashtable
        {
            public override object this[object key]
            {
                get { return base[Convert.ToUInt64(key)]; }
                set { base[Convert.ToUInt64(key)] = value; }
            }
        }

        protected ResponseTable m_objResponses = new ResponseTable();
        protected LoggerCommandBuilder m_objLoggerCommandBuilder;
        /// <summary>
        /// While set, no response handlers are raised.
        /// </summary>
        protected bool m_bSupressEvents;
        private DateTime m_LastTraffic = DateTime.MinValue;

        protected TextLogger(CommsType eCommsType) : base(eCommsType)
        {
            AddResponse("ID", TextLoggerCommandFlags.LoggerInformation, "Logger Information", typeof(LoggerInformationResponseEventArgs));
            AddResponse("RE", TextLoggerCommandFlags.LoggerBuildOptions, "Logger Build Options", typeof(MemReadResponseEventArgs));
            AddResponse("RE", TextLoggerCommandFlags.ReadEEMemory, "Read EE Memory", typeof(MemReadResponseEventArgs));
            AddResponse("WE", TextLoggerCommandFlags.WriteEEMemory, "Write EE Memory", typeof(StringResponseEventArgs));
            AddResponse("RR", TextLoggerCommandFlags.ReadMemory, "Read Memory", typeof(MemReadResponseEventArgs));
            AddResponse("WR", TextLoggerCommandFlags.WriteMemory, "Write Memory", typeof(StringResponseEventArgs));
            AddResponse("TC", TextLoggerCommandFlags.TC, "Time Change", typeof(StringResponseEventArgs));
            ILogger objLogger = this as ILogger;
            if (objLogger != null)
            {
                foreach (TextLoggerResponse res in objLogger.LoggerResponses) m_objResponses[res.Flag] = res;
            }
        }

        protected void AddResponse(string strKeyword, Enum eFlag, string strDescription, Type argsType)
        {
            m_objResponses[eFlag] = new TextLoggerResponse("!" + strKeyword, eFlag, strDescription, argsType);
        }

        /// <summary>
        /// When true, response handlers run on a new thread.
        /// </summary>
        protected bool UseMultiThreadingForResponseEvents { get; set; }

        /// <summary>
        /// Set while connecting: the connect then wakes the logger before asking it anything.
        /// </summary>
        protected bool CheckAwake { get; set; }

        protected abstract bool SendLoggerWakeUpEx();

        protected TextLoggerResponse GetTextResponse(Enum eFlag)
        {
            return m_objResponses[eFlag] as TextLoggerResponse;
        }

        public virtual bool SendCommand(string strCommand, TextLoggerCommandFlags eFlag)
        {
            return SendCommand(strCommand, eFlag.ToString(), eFlag, true);
        }

        /// <summary>
        /// Sends the command; with bWaitForResponse the reply is read and parsed as well.
        /// </summary>
        protected bool SendCommand(string strCommand, string strName, TextLoggerCommandFlags eFlag, bool bWaitForResponse)
        {
            if (bWaitForResponse) return SendCommand(strCommand, (Enum)eFlag);
            return Send(strCommand);
        }

        /// <summary>
        /// Sends the command and parses its reply into the response of the flag. False when
        /// nothing could be sent (not serial, port closed), no reply came, or the reply is an
        /// error reply.
        /// </summary>
        protected bool SendCommand(string strCommand, Enum eFlag)
        {
            if (!Send(strCommand)) return false;
            string strReply;
            try
            {
                strReply = Encoding.ASCII.GetString(SerialPort.Read((char[])null)).TrimEnd('\r', '\n');
            }
            catch (SCTimeoutException)
            {
                return false;
            }
            string strError = ((ITextLogger)this).LoggerResponseErrorPrefix;
            if (strReply.Length == 0 || strReply.StartsWith(strError)) return false;

            TextLoggerResponse res = GetTextResponse(eFlag);
            string strSiteDesc = (this is ILogger) ? ((ILogger)this).SiteDesc : "";
            TextLoggerResponseEventArgs raw = new TextLoggerResponseEventArgs(strReply, strSiteDesc);
            ILoggerResponseEventArgs args = (ILoggerResponseEventArgs)Activator.CreateInstance(res.ArgsType, raw);
            args.ParseResponse(raw, this);
            res.LastResponseEventArgs = (LoggerResponseEventArgs)args;
            RaiseResponse(res.OnLoggerResponseReceivedHandler, args);
            return true;
        }

        private void RaiseResponse(Delegate handler, object args)
        {
            if (handler == null || m_bSupressEvents) return;
            if (UseMultiThreadingForResponseEvents)
                new Thread(() => handler.DynamicInvoke(this, args)).Start();
            else
                handler.DynamicInvoke(this, args);
        }

        private bool Send(string strCommand)
        {
            if (!IsSerial || !SerialPort.IsConnected) return false;
            // A logger left idle past the inactivity timeout has gone back to sleep.
            if (DateTime.Now - m_LastTraffic > HardwareInactivityTimeout && !CheckAwake) SendLoggerWakeUpEx();
            m_LastTraffic = DateTime.Now;
            SerialPort.FlushPort();
            SerialPort.SendString(((ITextLogger)this).LoggerTransmitPrefix + strCommand + "\r");
            return true;
        }

        /// <summary>
        /// True once the reply for the flag has been received.
        /// </summary>
        protected bool WaitForCommand(Enum eFlag)
        {
            return GetTextResponse(eFlag).LastResponseEventArgs != null;
        }

        /// <summary>
        /// OK unless the parameter is an error reply; with bThrowOnError an error reply throws.
        /// </summary>
        public LoggerResponseError CheckResponseForErrors(string strParameter, bool bThrowOnError)
        {
            if (!strParameter.StartsWith(((ITextLogger)this).LoggerResponseErrorPrefix)) return LoggerResponseError.OK;
            if (bThrowOnError) throw new TextLoggerException("", strParameter, strParameter);
            return LoggerResponseError.Error;
        }

        /// <summary>
        /// Reads a number written with '.' as the decimal separator, whatever the locale; with
        /// bEmptyIsNaN an empty text gives NaN.
        /// </summary>
        public static double EnglishDoubleParse(string s, bool bEmptyIsNaN)
        {
            if (bEmptyIsNaN && s.Trim().Length == 0) return double.NaN;
            return double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
