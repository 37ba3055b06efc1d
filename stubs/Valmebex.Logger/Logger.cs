// Stand-in replacement for the maker's Valmebex.Logger library (the generic logger framework):
// only the members that this project calls, written from its callers.
using System;
using System.Windows.Forms;
using Valmebex.SerialComms;

namespace Valmebex.Logger
{
    /// <summary>
    /// Root of the logger hierarchy: the comms type and, for serial, the port.
    /// </summary>
    public abstract class Logger
    {
        private readonly CommsType m_CommsType;
        private readonly SerialPort m_SerialPort;

        protected Logger(CommsType eCommsType)
        {
            m_CommsType = eCommsType;
            if (eCommsType == CommsType.Serial) m_SerialPort = new SerialPort();
        }

        public CommsType CommsType { get { return m_CommsType; } }

        public bool IsSerial { get { return m_CommsType == CommsType.Serial; } }

        /// <summary>
        /// Null unless the comms type is serial.
        /// </summary>
        public SerialPort SerialPort { get { return m_SerialPort; } }

        /// <summary>
        /// The logger sleeps after this long without traffic and must be woken again.
        /// </summary>
        protected TimeSpan HardwareInactivityTimeout { get; set; }

        /// <summary>
        /// The number that SMS comms reach the logger on.
        /// </summary>
        public string LoggerPhoneNumber { get; set; }

        public abstract string SMSListenerDescription { get; }

        /// <summary>
        /// Opens the link. Off serial there is no port, so it counts as open.
        /// </summary>
        public virtual bool Connect(IWin32Window owner, int iPortNo)
        {
            if (!IsSerial) return true;
            SerialPort.Settings.Port = (byte)iPortNo;
            SerialPort.Connect();
            return SerialPort.IsConnected;
        }

        public void Disconnect()
        {
            if (IsSerial && SerialPort.IsConnected) SerialPort.Disconnect();
        }

        /// <summary>
        /// A site name is sent as a quoted text parameter: 1 to 32 printable characters, no
        /// quote or comma.
        /// </summary>
        public static bool IsValidSiteName(string strName)
        {
            if (strName == null || strName.Length == 0 || strName.Length > 32) return false;
            foreach (char c in strName)
            {
                if (char.IsControl(c) || c == '"' || c == ',') return false;
            }
            return true;
        }
    }
}
