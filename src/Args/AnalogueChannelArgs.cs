using System;
using DalleRex.CommonData;
using Valmebex.Logger.Text;
using Valmebex.Logger.XiLog.HW.Sensors;

namespace Valmebex.Logger.XiLog.HW.Args
{
    /// <summary>
    /// Analogue channel configuration (CCA). Reply and command share one field order:
    /// sensor type, sensor index, unit index, base value, zero offset, span, sensitivity,
    /// "description", SMS report flag, logging-function code.
    /// A field never set (or empty in the reply) stays unset: the command leaves its place empty,
    /// so the logger keeps its current value, and the getter gives the new-instance default.
    /// </summary>
    public class AnalogueChannelArgs : TextLoggerResponseEventArgs, ILoggerResponseEventArgs
    {
        private AnalogueSensorType.AnalogueType? m_SensorType;
        private int? m_SensorIndex;
        private int? m_UnitIndex;
        private DataUnit m_Units;
        private float? m_BaseValue;
        private float? m_ZeroOffset;
        private float? m_Span;
        private float? m_Sensitivity;
        private string m_ChannelDescription;
        private bool? m_SMSReportFlag;
        private string m_ChannelDescriptionIndex;

        public AnalogueChannelArgs()
            : base(null)
        {
        }

        public AnalogueChannelArgs(TextLoggerResponseEventArgs obj)
            : base(obj)
        {
        }

        #region Properties
        public AnalogueSensorType.AnalogueType SensorType
        {
            get { return m_SensorType ?? AnalogueSensorType.AnalogueType.NO_SENSOR; }
            set { m_SensorType = value; }
        }

        public int SensorIndex
        {
            get { return m_SensorIndex ?? 0; }
            set { m_SensorIndex = value; }
        }

        /// <summary>
        /// The logger's unit number; setting Units sets it too.
        /// </summary>
        public int UnitIndex
        {
            get { return m_UnitIndex ?? 0; }
        }

        public DataUnit Units
        {
            get { return m_Units; }
            set
            {
                m_Units = value;
                m_UnitIndex = (value == null) ? (int?)null : value.Index;
            }
        }

        public float BaseValue
        {
            get { return m_BaseValue ?? 0f; }
            set { m_BaseValue = value; }
        }

        public float ZeroOffset
        {
            get { return m_ZeroOffset ?? 0f; }
            set { m_ZeroOffset = value; }
        }

        public float Span
        {
            get { return m_Span ?? 0f; }
            set { m_Span = value; }
        }

        public float Sensitivity
        {
            get { return m_Sensitivity ?? 0f; }
            set { m_Sensitivity = value; }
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

        /// <summary>
        /// Numeric logging-function code, as text.
        /// </summary>
        public string ChannelDescriptionIndex
        {
            get { return m_ChannelDescriptionIndex ?? ""; }
            set { m_ChannelDescriptionIndex = value; }
        }
        #endregion

        /// <summary>
        /// Parameter text for "CCA&lt;board&gt;=", without the '='; "" when no field is set.
        /// </summary>
        public string GetParameters(XiLogLogger logger)
        {
            string[] fields = new string[]
            {
                ChannelParameters.Text((int?)m_SensorType),
                ChannelParameters.Text(m_SensorIndex),
                ChannelParameters.Text(m_UnitIndex),
                ChannelParameters.Text(m_BaseValue),
                ChannelParameters.Text(m_ZeroOffset),
                ChannelParameters.Text(m_Span),
                ChannelParameters.Text(m_Sensitivity),
                (m_ChannelDescription != null) ? "\"" + m_ChannelDescription + "\"" : "",
                ChannelParameters.Text(m_SMSReportFlag),
                m_ChannelDescriptionIndex ?? ""
            };

            return ChannelParameters.Join(fields);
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
                    case 0: m_SensorType = (AnalogueSensorType.AnalogueType)ChannelParameters.ParseInt(s); break;
                    case 1: m_SensorIndex = ChannelParameters.ParseInt(s); break;
                    case 2:
                        m_UnitIndex = ChannelParameters.ParseInt(s);
                        m_Units = DataUnits.LookUp(m_UnitIndex.Value);
                        break;
                    case 3: m_BaseValue = ChannelParameters.ParseFloat(s); break;
                    case 4: m_ZeroOffset = ChannelParameters.ParseFloat(s); break;
                    case 5: m_Span = ChannelParameters.ParseFloat(s); break;
                    case 6: m_Sensitivity = ChannelParameters.ParseFloat(s); break;
                    case 7: m_ChannelDescription = s; break;
                    case 8: m_SMSReportFlag = ChannelParameters.ParseInt(s) != 0; break;
                    case 9: m_ChannelDescriptionIndex = s; break;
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
            m_UnitIndex = null;
            m_Units = null;
            m_BaseValue = null;
            m_ZeroOffset = null;
            m_Span = null;
            m_Sensitivity = null;
            m_ChannelDescription = null;
            m_SMSReportFlag = null;
            m_ChannelDescriptionIndex = null;
        }

        #endregion
    }
}
