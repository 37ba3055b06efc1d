using System;
using System.Globalization;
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
                m_SensorType.HasValue ? m_SensorType.Value.ToString(CultureInfo.InvariantCulture) : "",
                m_SensorIndex.HasValue ? m_SensorIndex.Value.ToString(CultureInfo.InvariantCulture) : "",
                BoolText(m_ExternalPower),
                BoolText(m_VoltageDoubler),
                FloatText(m_FCALA),
                FloatText(m_FCALB),
                (m_Units != null) ? m_Units.Index.ToString(CultureInfo.InvariantCulture) : "",
                (m_ChannelDescription != null) ? "\"" + m_ChannelDescription + "\"" : "",
                BoolText(m_SMSReportFlag)
            };

            if (string.Join("", fields).Length == 0)
                return "";
            return "=" + string.Join(",", fields);
        }

        private static string BoolText(bool? value)
        {
            return value.HasValue ? (value.Value ? "1" : "0") : "";
        }

        private static string FloatText(float? value)
        {
            return value.HasValue ? value.Value.ToString("R", CultureInfo.InvariantCulture) : "";
        }

        private static int ParseInt(string s)
        {
            return int.Parse(s, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        private static float ParseFloat(string s)
        {
            return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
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

            string[] p = txtObj.Parameters;
            for (int i = 0; i < p.Length; i++)
            {
                string s = p[i].Trim();
                if (s.Length == 0)
                    continue;

                switch (i)
                {
                    case 0: m_SensorType = ParseInt(s); break;
                    case 1: m_SensorIndex = ParseInt(s); break;
                    case 2: m_ExternalPower = ParseInt(s) != 0; break;
                    case 3: m_VoltageDoubler = ParseInt(s) != 0; break;
                    case 4: m_FCALA = ParseFloat(s); break;
                    case 5: m_FCALB = ParseFloat(s); break;
                    case 6: m_Units = DataUnits.LookUp(ParseInt(s)); break;
                    case 7: m_ChannelDescription = s; break;
                    case 8: m_SMSReportFlag = ParseInt(s) != 0; break;
                }
            }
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
