// Stand-in replacement for the maker's Valmebex.SerialComms library: only the members this project
// calls. There is no real port here: connecting port N attaches the logger stand-in for that port
// (stubs/LoggerStandIn), which answers each line sent.
using System;
using System.Text;
using Valmebex.StandIn;

namespace Valmebex.SerialComms
{
    public enum BaudRate { B19200 = 19200 }
    public enum Parity { None }
    public enum StopBits { Bits1 }
    public enum FlowControl { None }

    public class SerialCommsException : Exception
    {
        public SerialCommsException(string strMessage) : base(strMessage) { }
    }

    public class SCTimeoutException : Exception
    {
        public SCTimeoutException(string strMessage) : base(strMessage) { }
    }

    public class SerialSettings
    {
        public byte Port { get; set; }
    }

    public class SerialPort
    {
        private readonly SerialSettings m_Settings = new SerialSettings();
        private LoggerStandIn m_Device;
        private readonly StringBuilder m_Sent = new StringBuilder();
        private readonly StringBuilder m_Received = new StringBuilder();

        public SerialSettings Settings { get { return m_Settings; } }
        public int TimeoutPeriod { get; set; }
        public int SendDelay { get; set; }
        public int ReceiveDelay { get; set; }
        public string TerminationChars { get; set; }
        public bool ReadUntilTermination { get; set; }

        /// <summary>
        /// The stand-in has no line settings: nothing to set up.
        /// </summary>
        public void SetUpConnection(BaudRate eBaudRate, Parity eParity, int iDataBits, StopBits eStopBits, FlowControl eFlowControl)
        {
        }

        public bool IsConnected { get { return m_Device != null; } }

        /// <summary>
        /// Throws when no logger answers on the port.
        /// </summary>
        public void Connect()
        {
            m_Device = LoggerStandIn.ForPort(m_Settings.Port);
            if (m_Device == null) throw new SerialCommsException("No logger on port " + m_Settings.Port);
        }

        public void Disconnect()
        {
            m_Device = null;
            m_Sent.Length = 0;
            m_Received.Length = 0;
        }

        public void FlushPort()
        {
            m_Received.Length = 0;
        }

        /// <summary>
        /// Each complete line (ended by CR) goes to the logger, and its answer is queued to read.
        /// </summary>
        public void SendString(string strText)
        {
            if (m_Device == null) throw new SerialCommsException("Port " + m_Settings.Port + " is not open");
            m_Sent.Append(strText);
            int iEnd;
            while ((iEnd = m_Sent.ToString().IndexOf('\r')) >= 0)
            {
                string strLine = m_Sent.ToString(0, iEnd);
                m_Sent.Remove(0, iEnd + 1);
                string strAnswer = m_Device.Answer(strLine);
                if (strAnswer != null) m_Received.Append(strAnswer).Append('\r');
            }
        }

        /// <summary>
        /// Reads what has arrived: up to and including the termination when ReadUntilTermination
        /// is set (a timeout when none has arrived), otherwise all of it.
        /// </summary>
        public byte[] Read(char[] arTerminators)
        {
            string strText = m_Received.ToString();
            if (ReadUntilTermination)
            {
                int iEnd = strText.IndexOf(TerminationChars);
                if (iEnd < 0) throw new SCTimeoutException("No reply within " + TimeoutPeriod + " s");
                strText = strText.Substring(0, iEnd + TerminationChars.Length);
            }
            m_Received.Remove(0, strText.Length);
            return Encoding.ASCII.GetBytes(strText);
        }
    }
}
