/*
 * Holds the logger communication and export settings in memory and moves them to and from a
 * ConfigFile under the "XiLog" section. The constructor calls Load at once, so a new instance
 * reflects stored values; property setters change only memory until Save writes every field back.
 * GetGSMOrInternetCommunications reads none of these fields and instead maps the connection type
 * reported by SMSProperties.
 */
namespace Valmebex.Logger.XiLog.HW
{
    using System;
    using System.Text;
    using Valmebex.Logger;
    using Valmebex.Utilities;
    using DalleRex.CommonLib;

    public class XiLogSettings
    {
        private bool m_WINSExportEnabled = false;
        private bool m_blnExportAlarms = false;

        /// <summary>
        /// These initialisers are the values Load hands to each ConfigFile read as its third
        /// argument, so changing one changes the default that read is given.
        /// </summary>
        private byte m_Port = 1;
        private int m_nSendDelay = 50;
        private int m_nTimeout = 10;
        private int m_nReceiveDelay = 50;
        private string m_ImportPSSDir = @"\Program Files\Valmebex";
        private string m_WINSExportPath = @"\Program Files\Valmebex";
        private string m_strAlarmsExportLocation = @"\Program Files\Valmebex";

        public XiLogSettings()
        {
            this.Load();
        }

        /// <summary>
        /// Registry key property for the com port. Used to determine what port the dll
        /// should be communicating on.
        /// </summary>
        public byte Port
        {
            get { return m_Port; }
            set { m_Port = value; }
        }


        public string AlarmsExportLocation
        {
            get { return m_strAlarmsExportLocation; }
            set { m_strAlarmsExportLocation = value; }
        }
		

        public bool ExportAlarms
        {
            get { return m_blnExportAlarms; }
            set { m_blnExportAlarms = value; }
        }

        public int SendDelay
        {
            get { return m_nSendDelay; }
            set { m_nSendDelay = value; }
        }

        public int ReceiveDelay
        {
            get { return m_nReceiveDelay; }
            set { m_nReceiveDelay = value; }
        }


        public int Timeout
        {
            get { return m_nTimeout; }
            set { m_nTimeout = value; }
        }

        public string ImportPSSDir
        {
            get { return m_ImportPSSDir; }
            set { m_ImportPSSDir = value; }
        }

        public string WINSExportPath
        {
            get { return m_WINSExportPath; }
            set { m_WINSExportPath = value; }
        }

        public bool WINSExportEnabled
        {
            get { return m_WINSExportEnabled; }
            set { m_WINSExportEnabled = value; }
        }

        /// <summary>
        /// Each call creates a new ConfigFile and overwrites all nine fields, discarding any
        /// unsaved changes made through the setters.
        /// </summary>
        public void Load()
        {
            ConfigFile regFile = new ConfigFile();

            // Port alone passes a literal 1 rather than its field, which matches its initialiser;
            // it is read as a byte, so it ranges from 0 to 255.
            m_Port = regFile.GetByte("XiLog", "Port", 1);
            m_nSendDelay = regFile.GetInteger("XiLog", "SendDelay", m_nSendDelay);
            m_nReceiveDelay = regFile.GetInteger("XiLog", "ReceiveDelay", m_nReceiveDelay);
            m_nTimeout = regFile.GetInteger("XiLog", "Timeout", m_nTimeout);
            m_ImportPSSDir = regFile.GetString("XiLog", "ImportPSSDir", m_ImportPSSDir);
            m_WINSExportPath = regFile.GetString("XiLog", "WINSExportPath", m_WINSExportPath);
            m_WINSExportEnabled = regFile.GetBoolean("XiLog", "WINSExportEnabled", m_WINSExportEnabled);
            m_blnExportAlarms = regFile.GetBoolean("XiLog", "ExportAlarms", m_blnExportAlarms);
            // The key here is "ExportAlarmsLocation", not the property name; Load and Save must
            // keep the same key strings or a saved value will not be read back.
            m_strAlarmsExportLocation = regFile.GetString("XiLog", "ExportAlarmsLocation", m_strAlarmsExportLocation);
        }

        /// <summary>
        /// Writes all nine fields under the same section and keys that Load reads, using a new
        /// ConfigFile each time.
        /// </summary>
        public void Save()
        {
            ConfigFile regFile = new ConfigFile();

            regFile.SetByte("XiLog", "Port", m_Port);
            regFile.SetInteger("XiLog", "SendDelay", m_nSendDelay);
            regFile.SetInteger("XiLog", "ReceiveDelay", m_nReceiveDelay);
            regFile.SetInteger("XiLog", "Timeout", m_nTimeout);
            regFile.SetString("XiLog", "ImportPSSDir", m_ImportPSSDir);
            regFile.SetString("XiLog", "WINSExportPath", m_WINSExportPath);
            regFile.SetBoolean("XiLog", "WINSExportEnabled", m_WINSExportEnabled);
            regFile.SetBoolean("XiLog", "ExportAlarms", m_blnExportAlarms);
            regFile.SetString("XiLog", "ExportAlarmsLocation", m_strAlarmsExportLocation);
        }

        /// <summary>
        /// Determines if the GSM or Email field should be used for communications.
        /// </summary>
        public CommsType GetGSMOrInternetCommunications()
        {
            // GPRS_Email maps to Email and GSM maps to GSM; any other connection type throws a
            // general Exception with a resource message, so callers need to handle that case.
            SMSProperties.ConnectionType conn = SMSProperties.GetCommsType();
            switch (conn)
            {
                case SMSProperties.ConnectionType.GPRS_Email:
                    return CommsType.Email;
                case SMSProperties.ConnectionType.GSM:
                    return CommsType.GSM;
                default:
                    throw new Exception(XiLogRes.GetResourceString("srErrSMSNotEnabled"));
            }
        }

    }

}
