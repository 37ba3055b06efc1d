#region

using System;

#endregion

namespace Valmebex.Logger.XiLog.HW
{
    /// <summary>
    /// One XiLog model: its channel layout and the hardware build options read from the logger.
    /// Two types are compatible when their XiLogType is equal.
    /// </summary>
    public class LoggerType
    {
        /// <summary>
        /// The models known to the library. Each value has a name and a channel layout in
        /// CreateType; channel i sits on board i+1, so a layout has at most 2 of each kind.
        /// </summary>
        public enum LoggerTypeEnum
        {
            Unknown = 0,
            XiLog1D,
            XiLog2D,
            XiLog1A1D,
            XiLog2A2D,
            XiLogQ
        }

        // Bits of the hardware build-options word (EE HardwareBuildOptions).
        private const ushort BuildOptionInternalTransducer = 0x0001;
        private const ushort BuildOption8BitAToDOnly = 0x0002;

        private LoggerTypeEnum m_XiLogType;
        private string m_Name;
        private int m_NumberAnalogueChannels;
        private int m_NumberDigitalChannels;
        private ushort m_PackedValues;

        public LoggerType()
            : this(LoggerTypeEnum.Unknown)
        {
        }

        public LoggerType(LoggerTypeEnum type)
        {
            CreateType(type);
        }

        /// <summary>
        /// Takes the description the logger reports, or a type name stored in a file. The type
        /// whose name the text contains (case-insensitive, longest name first) is chosen; any
        /// other text gives Unknown.
        /// </summary>
        public LoggerType(string loggerDescription)
        {
            string description = (loggerDescription ?? "").ToUpperInvariant();
            LoggerTypeEnum found = LoggerTypeEnum.Unknown;
            int foundLength = 0;
            foreach (LoggerTypeEnum type in Enum.GetValues(typeof(LoggerTypeEnum)))
            {
                if (type == LoggerTypeEnum.Unknown) continue;

                string name = new LoggerType(type).Name;
                if (name.Length > foundLength && description.IndexOf(name.ToUpperInvariant(), StringComparison.Ordinal) >= 0)
                {
                    found = type;
                    foundLength = name.Length;
                }
            }
            CreateType(found);
        }

        private void CreateType(LoggerTypeEnum type)
        {
            m_XiLogType = type;
            switch (type)
            {
                case LoggerTypeEnum.XiLog1D:
                    SetLayout("XiLog 1D", 0, 1);
                    break;
                case LoggerTypeEnum.XiLog2D:
                    SetLayout("XiLog 2D", 0, 2);
                    break;
                case LoggerTypeEnum.XiLog1A1D:
                    SetLayout("XiLog 1A1D", 1, 1);
                    break;
                case LoggerTypeEnum.XiLog2A2D:
                    SetLayout("XiLog 2A2D", 2, 2);
                    break;
                case LoggerTypeEnum.XiLogQ:
                    // Water-quality logger: its description contains "XILOGQ".
                    SetLayout("XiLogQ", 2, 0);
                    break;
                default:
                    SetLayout("Unknown", 0, 0);
                    break;
            }
        }

        private void SetLayout(string name, int analogue, int digital)
        {
            m_Name = name;
            m_NumberAnalogueChannels = analogue;
            m_NumberDigitalChannels = digital;
        }

        /// <summary>
        /// Display name; the logger's raw description may be stored here too.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public LoggerTypeEnum XiLogType
        {
            get { return m_XiLogType; }
        }

        public int NumberAnalogueChannels
        {
            get { return m_NumberAnalogueChannels; }
        }

        public int NumberDigitalChannels
        {
            get { return m_NumberDigitalChannels; }
        }

        /// <summary>
        /// The hardware build-options word read from the logger's EE memory.
        /// </summary>
        public ushort PackedValues
        {
            set { m_PackedValues = value; }
        }

        public bool InternalTransducer
        {
            get { return (m_PackedValues & BuildOptionInternalTransducer) != 0; }
        }

        public bool _8BitAToDOnly
        {
            get { return (m_PackedValues & BuildOption8BitAToDOnly) != 0; }
        }
    } // LoggerType
}
