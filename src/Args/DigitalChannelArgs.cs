using System;
using DalleRex.CommonData;
using Valmebex.Logger.Text;

namespace Valmebex.Logger.XiLog.HW.Args
{
    /// <summary>
    /// Digital channel configuration (CCD). Reply and command share one field order:
    /// sensor type (0 = disabled), sensor index, external power, voltage doubler, FCAL A, FCAL B,
    /// unit index, "description", SMS report flag.
    /// A field never set (or empty in the reply) stays unset: the command leaves its place empty,
    /// so the logger keeps its current value, and the getter gives the new-instance default.
    /// </summary>
    public class DigitalChannelArgs : TextLoggerResponseEventArgs, ILoggerResponseEventArgs
    {
        private int? m_SensorType;
        private int? m_SensorIndex;
        private bool? m_ExternalPower;
        private bool? m_VoltageDoubler;
        private float? m_FCALA;
        private float? m_FCALB;
        private DataUnit m_Units;
        private string m_ChannelDescription;
        private bool? m_SMSReportFlag;

        public DigitalChannelArgs()
            : base(null)
        {
        }

        public DigitalChannelArgs(TextLoggerResponseEventArgs obj)
            : base(obj)
        {
        }

        #region Properties
        /// <summary>
        /// DigitalSensorType.DigitalType code; 0 means the channel is disabled.
        /// </summary>
        public int SensorType
        {
            get { return m_SensorType ?? 0; }
            set { m_SensorType = value; }
        }

        public int SensorIndex
        {
            get { return m_SensorIndex ?? 0; }
            set { m_SensorIndex = value; }
        }

        public bool ExternalPower
        {
            get { return m_ExternalPower ?? false; }
            set { m_ExternalPower = value; }
        }

        public bool VoltageDoubler
        {
            get { return m_VoltageDoubler ?? false; }
            set { m_VoltageDoubler = value; }
        }

        public float FCALA
        {
            get { return m_FCALA ?? 0f; }
            set { m_FCALA = value; }
        }

        public float FCALB
        {
            get { return m_FCALB ?? 0f; }
            set { m_FCALB = value; }
        }

        /// <summary>
        /// Sent and read as the unit's Index.
        /// </summary>
        public DataUnit Units
        {
            get { return m_Units; }
            set { m_Units = value; }
        }

        public string ChannelDescription
        {
            get { return m_ChannelDescription ?? ""; }
            set { m_ChannelDescription = value; }
        }

        public bool SMSReportFlag
        {
            get { return m_SMSReportFlag ?? false; }
            set { m_SMSReportFlag = value; }
        }
        #endregion

        /// <summary>
        /// Parameter text appended to "CCD&lt;board&gt;", starting with '='; "" when no field is set.
        /// </summary>
        public string GetParameters(XiLogLogger logger)
        {
            string[] fields = new string[]
            {
                ChannelParameters.Text(m_SensorType),
                ChannelParameters.Text(m_SensorIndex),
                ChannelParameters.Text(m_ExternalPower),
                ChannelParameters.Text(m_VoltageDoubler),
                ChannelParameters.Text(m_FCALA),
                ChannelParameters.Text(m_FCALB),
                ChannelParameters.Text(m_Units == null ? (int?)null : m_Units.Index),
                (m_ChannelDescription != null) ? "\"" + m_ChannelDescription + "\"" : "",
                ChannelParameters.Text(m_SMSReportFlag)
            };

            string strParameters = ChannelParameters.Join(fields);
            return strParameters.Length == 0 ? "" : "=" + strParameters;
        }

        #region ILoggerResponseEventArgs Members

        /// <summary>
        /// Reads the fields present in the reply; empty or missing ones stay unset. False when the
        /// reply has no parameters.
        /// </summary>
        public bool ParseResponse(LoggerResponseEventArgs obj, Logger objLogger)
        {
            TextLoggerResponseEventArgs txtObj = obj as TextLoggerResponseEventArgs;
            if (txtObj == null || txtObj.Parameters.Length == 0)
                return false;

            ChannelParameters.ForEachSet(txtObj.Parameters, delegate(int i, string s)
            {
                switch (i)
                {
                    case 0: m_SensorType = ChannelParameters.ParseInt(s); break;
                    case 1: m_SensorIndex = ChannelParameters.ParseInt(s); break;
                    case 2: m_ExternalPower = ChannelParameters.ParseInt(s) != 0; break;
                    case 3: m_VoltageDoubler = ChannelParameters.ParseInt(s) != 0; break;
                    case 4: m_FCALA = ChannelParameters.ParseFloat(s); break;
                    case 5: m_FCALB = ChannelParameters.ParseFloat(s); break;
                    case 6: m_Units = DataUnits.LookUp(ChannelParameters.ParseInt(s)); break;
                    case 7: m_ChannelDescription = s; break;
                    case 8: m_SMSReportFlag = ChannelParameters.ParseInt(s) != 0; break;
                }
            });
            return true;
        }

        /// <summary>
        /// Back to the state of a new instance: every field unset.
        /// </summary>
        public void Clear()
        {
            m_SensorType = null;
            m_SensorIndex = null;
            m_ExternalPower = null;
            m_VoltageDoubler = null;
            m_FCALA = null;
            m_FCALB = null;
            m_Units = null;
            m_ChannelDescription = null;
            m_SMSReportFlag = null;
        }

        #endregion
    }
}
