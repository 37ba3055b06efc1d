/*
 * Drives one data logger over a text command protocol. Each public method asks the shared command
 * builder for a command string and sends it with a command flag. On success it reads the parsed
 * reply that the base class stored under that same flag. Replies are matched only by flag, so the
 * enum, the LoggerResponses table and the event accessors must agree on every flag. On serial
 * links several properties throw until a logger-information reply is stored. Connect uses that
 * reply to rebuild the logger type, read the build-option word and cache the software version that
 * version-dependent commands check; on non-serial links every send reports false, so query methods
 * fall back to their default values.
 */
using System;
using System.Resources;
using System.Timers;
using System.Threading;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using System.Text;
using System.Collections;
using DalleRex.CommonLib;
using Valmebex.SerialComms;
using Valmebex.Utilities;
using Valmebex.Logger;
using Valmebex.Logger.Text;
using Valmebex.Logger.XiLog.HW.Args;
using Valmebex.Logger.XiLog.HW.Properties;

namespace Valmebex.Logger.XiLog.HW
{
    public class XiLogLogger : XiLogBaseLogger, ILogger, ITextLogger
    {
        /// <summary>
        /// Looks the key up in the static resMan manager declared further down. Static field
        /// initializers run before any static member is used, so resMan is ready even though it is
        /// declared later in the class.
        /// </summary>
        public static string GetResourceString(string sr)
        {
            return resMan.GetString(sr);
        }

        /// <summary>
        /// Subscribers are not kept in a field of this class. They are combined into the handler of
        /// the response object registered for the flag, so a handler added through any event below
        /// lives exactly as long as that response object.
        /// </summary>
        private void AddResponse(XiLogLoggerCmdFlags flag, Delegate v)
        {
            LoggerResponse res = GetTextResponse(flag);
            res.OnLoggerResponseReceivedHandler = Delegate.Combine(res.OnLoggerResponseReceivedHandler, v);
        }

        /// <summary>
        /// Delegate.Remove takes out the last matching occurrence only. A handler added twice must
        /// therefore be removed twice, and removing one that was never added leaves the handler
        /// unchanged.
        /// </summary>
        private void RemoveResponse(XiLogLoggerCmdFlags flag, Delegate v)
        {
            LoggerResponse res = GetTextResponse(flag);
            res.OnLoggerResponseReceivedHandler = Delegate.Remove(res.OnLoggerResponseReceivedHandler, v);
        }

        /// <summary>
        /// Each event here is a thin accessor over AddResponse and RemoveResponse. The flag named
        /// in the accessor must be the same flag that the LoggerResponses table pairs with the
        /// matching reply type, or handlers will be attached to the wrong reply.
        /// </summary>
        public event AnalogueChannelArgsReceivedHandler CCAResponseReceived
        {
            add { AddResponse(XiLogLoggerCmdFlags.AnalogueChannelConfig, value); }
            remove { RemoveResponse(XiLogLoggerCmdFlags.AnalogueChannelConfig, value); }
        }

        public event DigitalChannelReceivedHandler CCDResponseReceived
        {
            add { AddResponse(XiLogLoggerCmdFlags.DigitalChannelConfig, value); }
            remove { RemoveResponse(XiLogLoggerCmdFlags.DigitalChannelConfig, value); }
        }

        public event AnalogueCountsResponseReceivedEventHandler ABCResponseReceived
        {
            add { AddResponse(XiLogLoggerCmdFlags.AuxBatteryCounts, value); }
            remove { RemoveResponse(XiLogLoggerCmdFlags.AuxBatteryCounts, value); }
        }

        public event AlarmResponseReceivedHandler AlarmResponseReceived
        {
            add { AddResponse(XiLogLoggerCmdFlags.Alarm, value); }
            remove { RemoveResponse(XiLogLoggerCmdFlags.Alarm, value); }
        }

        public event BatteryFailVoltsResponseReceivedHandler BFVResponseReceived
        {
            add { AddResponse(XiLogLoggerCmdFlags.BatteryFailVolts, value); }
            remove { RemoveResponse(XiLogLoggerCmdFlags.BatteryFailVolts, value); }
        }

        public event FlowTotalResponseReceivedHandler FlowTotalResponseReceived
        {
            add { AddResponse(XiLogLoggerCmdFlags.FlowTotal, value); }
            remove { RemoveResponse(XiLogLoggerCmdFlags.FlowTotal, value); }
        }

        public event LoggerCurrentValuesResponseReceivedHandler LoggerCurrentValuesResponseReceived
        {
            add { AddResponse(XiLogLoggerCmdFlags.LoggerCurrentValues, value); }
            remove { RemoveResponse(XiLogLoggerCmdFlags.LoggerCurrentValues, value); }
        }

        public event AnalogueCountsResponseReceivedEventHandler MBCResponseReceived
        {
            add { AddResponse(XiLogLoggerCmdFlags.MainBatteryCounts, value); }
            remove { RemoveResponse(XiLogLoggerCmdFlags.MainBatteryCounts, value); }
        }

        public event MessageReceiveTimeResponseReceivedHandler MessageTransmitTimeResponseReceived
        {
            add { AddResponse(XiLogLoggerCmdFlags.MessageTransmitTime, value); }
            remove { RemoveResponse(XiLogLoggerCmdFlags.MessageTransmitTime, value); }
        }

        public event AnalogueCountsResponseReceivedEventHandler AutoCalResponseReceived
        {
            add { AddResponse(XiLogLoggerCmdFlags.AutoCalibration, value); }
            remove { RemoveResponse(XiLogLoggerCmdFlags.AutoCalibration, value); }
        }

        /// <summary>
        /// The delegate types declared next to their events fix the argument type a subscriber
        /// receives. That type must match the args type registered for the same flag in
        /// LoggerResponses, or the handler will not match the args it is given.
        /// </summary>
        public delegate void HN1Resp(object sender, StringResponseEventArgs e);
        public event HN1Resp HN1RespReceived
        {
            add { AddResponse(XiLogLoggerCmdFlags.HostNumber, value); }
            remove { RemoveResponse(XiLogLoggerCmdFlags.HostNumber, value); }
        }

        public delegate void StandbyResp(object sender, StartEndDaysArgs e);
        public event StandbyResp StandbyRespReceived
        {
            add { AddResponse(XiLogLoggerCmdFlags.Standby, value); }
            remove { RemoveResponse(XiLogLoggerCmdFlags.Standby, value); }
        }

        public delegate void EventWindowResp(object sender, StartEndDaysArgs e);
        public event EventWindowResp EventWindowRespReceived
        {
            add { AddResponse(XiLogLoggerCmdFlags.EventWindow, value); }
            remove { RemoveResponse(XiLogLoggerCmdFlags.EventWindow, value); }
        }

        public delegate void AlarmStandyDurResp(object sender, StringResponseEventArgs e);
        public event AlarmStandyDurResp AlarmStandyDurRespReceived
        {
            add { AddResponse(XiLogLoggerCmdFlags.AlarmStandy, value); }
            remove { RemoveResponse(XiLogLoggerCmdFlags.AlarmStandy, value); }
        }

        public delegate void AlarmNumberResp(object sender, StringResponseEventArgs e);
        public event AlarmNumberResp AlarmNumberRespReceived
        {
            add { AddResponse(XiLogLoggerCmdFlags.AlarmNumber, value); }
            remove { RemoveResponse(XiLogLoggerCmdFlags.AlarmNumber, value); }
        }
        
        public delegate void DETResp(object sender, DailyEventArgs e);
        public event DETResp DailyEventTriggerRespReceived
        {
            add { AddResponse(XiLogLoggerCmdFlags.DailyEventTrigger, value); }
            remove { RemoveResponse(XiLogLoggerCmdFlags.DailyEventTrigger, value); }
        }

        public delegate void WETResp(object sender, WindowedEventArgs e);
        public event WETResp WindowedEventTriggerRespReceived
        {
            add { AddResponse(XiLogLoggerCmdFlags.WindowedEventTrigger, value); }
            remove { RemoveResponse(XiLogLoggerCmdFlags.WindowedEventTrigger, value); }
        }

        public delegate void BlankResp(object sender, EventArgs e);
        public event BlankResp BlankRespReceived
        {
            add { AddResponse(XiLogLoggerCmdFlags.Blank, value); }
            remove { RemoveResponse(XiLogLoggerCmdFlags.Blank, value); }
        }

        /// <summary>
        /// Although named like an args type, this is an event. It attaches to the
        /// flash-firing-table reply, and its handler type is the digital-channel handler, not the
        /// flash-firing args type that LoggerResponses registers for that flag.
        /// </summary>
        public event DigitalChannelReceivedHandler FlashFireEventArgs
        {
            add { AddResponse(XiLogLoggerCmdFlags.FlashFiringTable, value); }
            remove { RemoveResponse(XiLogLoggerCmdFlags.FlashFiringTable, value); }
        }


        /// <summary>
        /// Loads the localized strings that GetResourceString returns, from the language resources
        /// embedded in this assembly.
        /// </summary>
        private static ResourceManagerEx resMan = new ResourceManagerEx(
            "Valmebex.Logger.XiLog.HW.Language",
            Assembly.GetExecutingAssembly()
        );

        public override string SMSListenerDescription { get { return "XiLog"; } }

        /// <summary>
        /// Each value is a single distinct bit, starting at 0x10000 (bit 16); bit 22 is skipped.
        /// Values from 0x100000000 upward need more than 32 bits, hence the ulong base. The values
        /// are cast to TextLoggerCommandFlags when replies are registered, so a new command needs a
        /// fresh bit not used by any other member here, plus a matching LoggerResponses entry.
        /// </summary>
        [Flags()]
        /// <summary>
        /// Executable branch commands. The ! is implied
        /// </summary>
        public enum XiLogLoggerCmdFlags : ulong
        {
            /// <summary>
            /// !RDA
            /// </summary>
            LoggerCurrentValues = 0x10000,

            /// <summary>
            /// !MBC
            /// </summary>
            MainBatteryCounts = 0x20000,

            /// <summary>
            /// !ABC
            /// </summary>
            AuxBatteryCounts = 0x40000,

            /// <summary>
            /// !FT
            /// </summary>
            FlowTotal = 0x80000,

            ///<summary>
            /// !ALARM
            /// </summary>
            Alarm = 0x100000,

            /// <summary>
            /// !BFV
            /// </summary>
            BatteryFailVolts = 0x200000,

            /// <summary>
            /// !MTT
            /// </summary>
            MessageTransmitTime = 0x800000,

            /// <summary>
            /// !AVAL
            /// </summary>
            AnalogueValue = 0x1000000,

            /// <summary>
            /// !ACAL
            /// </summary>
            AutoCalibration = 0x2000000,

            /// <summary>
            /// !CCA
            /// </summary>
            AnalogueChannelConfig = 0x4000000,

            /// <summary>
            /// !CCD
            /// </summary>
            DigitalChannelConfig = 0x8000000,

            /// <summary>
            /// !ACCNF
            /// </summary>
            AutoZero = 0x10000000,

            /// <summary>
            /// !HN
            /// </summary>
            HostNumber = 0x20000000,

            /// <summary>
            /// !SS
            /// </summary>
            Standby = 0x40000000,

            /// <summary>
            /// !DES
            /// </summary>
            EventWindow = 0x80000000,

            /// <summary>
            /// !SDAA
            /// </summary>
            AlarmStandy = 0x100000000,
            
            /// <summary>
            /// !AN
            /// </summary>
            AlarmNumber = 0x200000000,
            
            /// <summary>
            /// !ET
            /// </summary>
            DailyEventTrigger = 0x400000000,

            /// <summary>
            /// !DET
            /// </summary>
            WindowedEventTrigger = 0x800000000,

            /// <summary>
            /// !GDP
            /// </summary>
            GDP = 0x1000000000,

            /// <summary>
            /// !RDRF
            /// </summary>
            RDRF = 0x2000000000,

            /// <summary>
            /// !RDRP
            /// </summary>
            RDRP = 0x4000000000,

            /// <summary>
            /// !BLANK
            /// </summary>
            Blank = 0x8000000000,

            /// <summary>
            /// !TC
            /// </summary>
            TC = 0x10000000000,

            /// <summary>
            /// !FFT
            /// </summary>
            FlashFiringTable = 0x20000000000

        }
            

        /// <summary>
        /// Chains to the single-argument constructor so Init has already set up the serial port
        /// before the port number is applied.
        /// </summary>
        public XiLogLogger(CommsType eCommsType, int port)
            : this(eCommsType)
        {
            Port = port;
        }

        /// <summary>
        /// Non-serial links have no port and report 0, and setting one does nothing. The setter
        /// narrows to byte, so values wrap: 257 is stored as 1.
        /// </summary>
        public int Port
        {
            get { return ( IsSerial ? SerialPort.Settings.Port : 0 ); }
            set { if ( IsSerial ) SerialPort.Settings.Port = (byte)value; }
        }

        /// <summary>
        /// Stays Unknown until Connect rebuilds it from the logger description. Channel counts and
        /// build-option flags read from it before then come from this Unknown instance.
        /// </summary>
        protected LoggerType m_LoggerType = new LoggerType(LoggerType.LoggerTypeEnum.Unknown);

        /// <summary>
        /// The as-cast yields null if the stored builder is of another type. Init always stores
        /// this type, so every command method below depends on Init having run.
        /// </summary>
        private XiLogLoggerCommandBuilder LoggerCmd
        {
            get { return m_objLoggerCommandBuilder as XiLogLoggerCommandBuilder; }
        }

        /// <summary>
        /// Matches case-insensitively by upper-casing the stored description and searching for the
        /// marker text. With no logger-information reply yet, serial links throw
        /// LoggerDataNotYetRetrievedException and other links return false.
        /// </summary>
        public bool IsWaterQualityLogger
        {
            get
            {
                bool isWaterQualityLogger = false;
                if (GetTextResponse(TextLoggerCommandFlags.LoggerInformation).LastResponseEventArgs != null)
                {
                    isWaterQualityLogger = (this as ILogger).LoggerDescription.ToUpper().IndexOf("XILOGQ") >= 0;
                }
                else if (CommsType == CommsType.Serial) throw new LoggerDataNotYetRetrievedException();
                return isWaterQualityLogger;
            }
        }

        /// <summary>
        /// Reads the pressure rating from the stored logger-information reply, with the same rule
        /// as the other properties of this kind: 0.0 on non-serial links with no reply, an
        /// exception on serial ones.
        /// </summary>
        public double PressureRating
        {
            get
            {
                double pressureRating = 0.0;
                if (GetTextResponse(TextLoggerCommandFlags.LoggerInformation).LastResponseEventArgs != null)
                {
                    pressureRating = ((LoggerInformationResponseEventArgs)GetTextResponse(TextLoggerCommandFlags.LoggerInformation).LastResponseEventArgs).PressureRating;
                }
                else if (CommsType == CommsType.Serial) throw new LoggerDataNotYetRetrievedException();
                return pressureRating;
            }
        }

        /// <summary>
        /// Same lookup pattern as PressureRating, returning the hardware version field of the
        /// stored logger-information reply.
        /// </summary>
        public double HardwareVersion
        {
            get
            {
                double hardwareVersion = 0.0;
                if (GetTextResponse(TextLoggerCommandFlags.LoggerInformation).LastResponseEventArgs != null)
                {
                    hardwareVersion = ((LoggerInformationResponseEventArgs)GetTextResponse(TextLoggerCommandFlags.LoggerInformation).LastResponseEventArgs).HardwareVersion;
                }
                else if (CommsType == CommsType.Serial) throw new LoggerDataNotYetRetrievedException();
                return hardwareVersion;
            }
        }

        /// <summary>
        /// Besides returning the version, this caches it in m_SWVersion, which every
        /// IsSoftwareVersion predicate reads. Until it runs, those predicates see the initial 0.0
        /// that IsSoftwareVersionUnknown reports.
        /// </summary>
        public double GetSoftwareVersion()
        {
            double softwareVersion = 0.0;
            if (GetTextResponse(TextLoggerCommandFlags.LoggerInformation).LastResponseEventArgs != null)
            {
                softwareVersion = ((LoggerInformationResponseEventArgs)GetTextResponse(TextLoggerCommandFlags.LoggerInformation).LastResponseEventArgs).SoftwareVersion;
            }
            else if (CommsType == CommsType.Serial) throw new LoggerDataNotYetRetrievedException();
            m_SWVersion.Version = softwareVersion;
            return softwareVersion;
        }

        /// <summary>
        /// The reply is read only when the send reports success. On serial links a failed send
        /// throws inside ProcessSendResult, so the false return is reached on non-serial links.
        /// </summary>
        public bool BlankLogger()
        {
            string blankEventCommand = LoggerCmd.BlankLogger();
            if (SendCommand(blankEventCommand, XiLogLoggerCmdFlags.Blank)) 
            {
                return ((BlankEventArgs)GetXiLogResponse(XiLogLoggerCmdFlags.Blank).LastResponseEventArgs).Blanked;
            }
            return false;
        }

        /// <summary>
        /// Returns an empty string on non-serial links with no logger-information reply, and throws
        /// on serial ones.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                string serialNumber = "";
                if (GetTextResponse(TextLoggerCommandFlags.LoggerInformation).LastResponseEventArgs != null)
                {
                    serialNumber = ((LoggerInformationResponseEventArgs)GetTextResponse(TextLoggerCommandFlags.LoggerInformation).LastResponseEventArgs).SerialNumber;
                }
                else if (CommsType == CommsType.Serial) throw new LoggerDataNotYetRetrievedException();
                return serialNumber;
            }
        }

        /// <summary>
        /// The sum of the two channel counts from the base class; it does not query the logger.
        /// </summary>
        public int AvailableChannelCount
        {
            get { return NumDigitalChannels + NumAnalogueChannels; }
        }

        /// <summary>
        /// The guard checks that a build-options reply exists, but the value itself comes from the
        /// flags Connect packed into m_LoggerType from the build-option word.
        /// </summary>
        public bool HasInternalTransducer
        {
            get
            {
                bool hasInternalTransducer = false;
                if (GetTextResponse(TextLoggerCommandFlags.LoggerBuildOptions).LastResponseEventArgs != null)
                {
                    hasInternalTransducer = m_LoggerType.InternalTransducer;
                }
                else if (CommsType == CommsType.Serial) throw new LoggerDataNotYetRetrievedException();
                return hasInternalTransducer;
            }
        }

        /// <summary>
        /// Holds the version cached by GetSoftwareVersion. Every predicate that includes
        /// IsWaterQualityLogger throws on serial links before a logger-information reply is stored.
        /// Water-quality loggers count as later than 3.1 and as 3.9 or later whatever the number,
        /// and never as 3.1 or earlier.
        /// </summary>
        SWVersionProperties m_SWVersion = new SWVersionProperties(0.0);
        public bool IsSoftwareVersionLaterThan3Pt1 { get { return ( m_SWVersion > 3.1 || IsWaterQualityLogger ); } }
        public bool IsSoftwareVersion3Pt1 { get { return m_SWVersion.Version == 3.1 && !IsWaterQualityLogger; } }
        public bool IsSoftwareVersion3Pt1OrEarlier { get { return ( m_SWVersion <= 3.1 && !IsWaterQualityLogger ); } }
        public bool IsSoftwareVersion3Pt9OrLater { get { return ( m_SWVersion >= 3.9 || IsWaterQualityLogger ); } }

        /// <summary>
        /// A version of exactly 0.0, the starting value, or NaN counts as unknown.
        /// </summary>
        public bool IsSoftwareVersionUnknown { get { return m_SWVersion.Version == 0.0 || Double.IsNaN(m_SWVersion.Version); } }


        /// <summary>
        /// Same guard as HasInternalTransducer; the flag comes from the packed build-option word in
        /// m_LoggerType.
        /// </summary>
        public bool Is8BitA2DOnly
        {
            get
            {
                bool is8BitA2DOnly = false;
                if (GetTextResponse(TextLoggerCommandFlags.LoggerBuildOptions).LastResponseEventArgs != null)
                {
                    is8BitA2DOnly = m_LoggerType._8BitAToDOnly;
                }
                else if (CommsType == CommsType.Serial) throw new LoggerDataNotYetRetrievedException();
                return is8BitA2DOnly;
            }
        }

        /// <summary>
        /// The base constructor runs first and sets CommsType, which Init switches on.
        /// </summary>
        public XiLogLogger(CommsType eCommsType) : base(eCommsType)
        {
            Init();
        }

        /// <summary>
        /// Creates the command builder that LoggerCmd exposes. Only the serial case configures the
        /// port: a 25-second inactivity timeout, timing values from XiLogSettings,
        /// carriage-return-terminated reads, and 19200 baud, no parity, 8 data bits, 1 stop bit, no
        /// flow control. Other comms types keep the base defaults.
        /// </summary>
        private void Init()
        {
            m_objLoggerCommandBuilder = new XiLogLoggerCommandBuilder(this);

            switch(CommsType)
            {
                case CommsType.Serial:
                    XiLogSettings xiLogSetting = new XiLogSettings();
                    HardwareInactivityTimeout = TimeSpan.FromSeconds(25.0);
                    SerialPort.TimeoutPeriod    = xiLogSetting.Timeout; 
                    SerialPort.SendDelay        = xiLogSetting.SendDelay;
                    SerialPort.ReceiveDelay     = xiLogSetting.ReceiveDelay;
                    SerialPort.TerminationChars = "\r";
                    SerialPort.ReadUntilTermination = true;
                    SerialPort.SetUpConnection(
                        BaudRate.B19200,
                        Parity.None,
                        8, // 8 bits
                        StopBits.Bits1,
                        FlowControl.None);
                    break;
            }

            // set this flag so that the events are fired on a new thread
            UseMultiThreadingForResponseEvents = true;

        }

        /// <summary>
        /// Reads the description field of the stored logger-information reply. Connect builds
        /// m_LoggerType from it, and IsWaterQualityLogger searches it.
        /// </summary>
        string ILogger.LoggerDescription
        {
            get
            {
                string loggerDescription = "";
                if (GetTextResponse(TextLoggerCommandFlags.LoggerInformation).LastResponseEventArgs != null)
                {
                    loggerDescription = ((LoggerInformationResponseEventArgs)GetTextResponse(TextLoggerCommandFlags.LoggerInformation).LastResponseEventArgs).LoggerDescription;
                }
                else if (CommsType == CommsType.Serial) throw new LoggerDataNotYetRetrievedException();
                return loggerDescription;
            }
        }

        /// <summary>
        /// A fixed family name; it does not depend on any reply.
        /// </summary>
        string ILogger.LoggerFamilyName
        {
            get { return "XiLog"; }
        }


        /// <summary>
        /// Builds the table that pairs each reply keyword with its flag, display name and args
        /// type. Each keyword is the response prefix "!" plus the command text, so the RDA entry
        /// matches replies starting "!RDA". The array size must equal the number of entries: adding
        /// one means growing the array, adding its enum flag and, if needed, an event.
        /// </summary>
        LoggerResponse[] ILogger.LoggerResponses
        {
            get
            {
                LoggerResponse[] responses = new LoggerResponse[24];
                responses[0]  = new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "ALARM", (TextLoggerCommandFlags)XiLogLoggerCmdFlags.Alarm, "Alarm", typeof(AlarmResponseEventArgs));
                responses[1]  = new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "FT", (TextLoggerCommandFlags)XiLogLoggerCmdFlags.FlowTotal, "Flow Total", typeof(FlowTotalResponseEventArgs));
                responses[2]  = new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "BFV", (TextLoggerCommandFlags)XiLogLoggerCmdFlags.BatteryFailVolts, "Battery Fail Volts", typeof(BatteryFailVoltsResponseEventArgs));
                responses[3]  = new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "ABC", (TextLoggerCommandFlags)XiLogLoggerCmdFlags.AuxBatteryCounts, "Aux Battery Counts", typeof(AnalogueCountsResponseEventArgs));
                responses[4]  = new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "MBC", (TextLoggerCommandFlags)XiLogLoggerCmdFlags.MainBatteryCounts, "Main Battery Counts", typeof(AnalogueCountsResponseEventArgs));
                responses[5]  = new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "RDA", (TextLoggerCommandFlags)XiLogLoggerCmdFlags.LoggerCurrentValues, "Logger Current Values", typeof(LoggerCurrentValuesArgs));
                responses[6]  = new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "MTT", (TextLoggerCommandFlags)XiLogLoggerCmdFlags.MessageTransmitTime, "Message Transmit Time", typeof(MessageReceiveTimeResponseEventArgs));
                responses[7]  = new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "AVAL", (TextLoggerCommandFlags)XiLogLoggerCmdFlags.AnalogueValue, "Analogue Value", typeof(AnalogueCountsResponseEventArgs));
                responses[8]  = new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "ACAL", (TextLoggerCommandFlags)XiLogLoggerCmdFlags.AutoCalibration, "Auto Calibration", typeof(AnalogueCountsResponseEventArgs));
                responses[9]  = new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "CCA", (TextLoggerCommandFlags)XiLogLoggerCmdFlags.AnalogueChannelConfig, "Analogue Channel Config", typeof(AnalogueChannelArgs));
                responses[10] = new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "CCD", (TextLoggerCommandFlags)XiLogLoggerCmdFlags.DigitalChannelConfig, "Digital Channel Config", typeof(DigitalChannelArgs));
                responses[11] = new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "ACCNF", (TextLoggerCommandFlags)XiLogLoggerCmdFlags.AutoZero, "Auto Zero", typeof(AnalogueCountsResponseEventArgs));
                responses[12] = new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "HN", (TextLoggerCommandFlags)XiLogLoggerCmdFlags.HostNumber, "Host Number", typeof(StringResponseEventArgs));
                responses[13] = new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "SS", (TextLoggerCommandFlags)XiLogLoggerCmdFlags.Standby, "Standby", typeof(StartEndDaysArgs));
                responses[14] = new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "DES", (TextLoggerCommandFlags)XiLogLoggerCmdFlags.EventWindow, "EventWindow", typeof(StartEndDaysArgs));
                responses[15] = new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "SDAA", (TextLoggerCommandFlags)XiLogLoggerCmdFlags.AlarmStandy, "Alarm Standby", typeof(StringResponseEventArgs));
                responses[16] = new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "AN", (TextLoggerCommandFlags)XiLogLoggerCmdFlags.AlarmNumber, "Alarm Phone Number", typeof(StringResponseEventArgs));
                responses[17] = new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "ET", (TextLoggerCommandFlags)XiLogLoggerCmdFlags.DailyEventTrigger, "Event Window", typeof(DailyEventArgs));
                responses[18] = new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "DET", (TextLoggerCommandFlags)XiLogLoggerCmdFlags.WindowedEventTrigger, "Windowed Event Window", typeof(WindowedEventArgs));
                responses[19] = new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "GDP", (TextLoggerCommandFlags)XiLogLoggerCmdFlags.GDP, "GDP", typeof(StringResponseEventArgs));
                responses[20] = new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "RDRF", (TextLoggerCommandFlags)XiLogLoggerCmdFlags.RDRF, "RDRF", typeof(StringResponseEventArgs));
                responses[21] = new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "RDRP", (TextLoggerCommandFlags)XiLogLoggerCmdFlags.RDRP, "RDRP", typeof(StringResponseEventArgs));
                responses[22] = new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "BLANK", (TextLoggerCommandFlags)XiLogLoggerCmdFlags.Blank, "Blank", typeof(BlankEventArgs));
                responses[23] = new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "FFT", (TextLoggerCommandFlags)XiLogLoggerCmdFlags.FlashFiringTable, "Flash Firing Table", typeof(Args.FlashFiringEventArgs));
                return responses;
            }
        }

        /// <summary>
        /// Reads the site-description reply kept by the base class. It returns an empty string when
        /// no such reply has been stored, so it never throws for missing data.
        /// </summary>
        string ILogger.SiteDesc
        {
            get
            {
                TextLoggerResponse res = GetXiLogBaseResponse(XiLogBaseCommandFlags.SiteDescriptionResponse);
                if ( res.LastResponseEventArgs == null ) return "";
                return ((StringResponseEventArgs)res.LastResponseEventArgs).Value;
            }
        }

        /// <summary>
        /// Returns a new builder each call. It is separate from the builder in
        /// m_objLoggerCommandBuilder, so DestinationBoard set on one does not affect the other.
        /// </summary>
        LoggerCommandBuilder ILogger.CreateCommandBuilder()
        {
            return new XiLogLoggerCommandBuilder(this);
        }

        /// <summary>
        /// Makes up to three attempts. Each waits 10 ms, sends a carriage return and then "##" with
        /// a carriage return, waits 100 ms and reads. Any bytes received count as awake, and the
        /// port is flushed so the wake-up reply is not read as the answer to the next command. A
        /// serial timeout ends the attempts and returns false.
        /// </summary>
        protected override bool SendLoggerWakeUpEx()
        {
            //it usually takes 2x"\r" to wake up the logger
            //so that it recognises the "##"
            bool awake = false;
            byte[] commidle;
            int loopCount = 3;
            try
            {
                SerialPort.FlushPort();
                while (loopCount-- > 0 && awake == false)
                {
                    Thread.Sleep(10);
                    SerialPort.SendString("\r");
                    SerialPort.SendString("##\r");
                    Thread.Sleep(100);
                    awake = false;
                    commidle = SerialPort.Read( (char[])null );
                    if(commidle != null && commidle.Length > 0)
                    {
                        awake = true;
                        SerialPort.FlushPort();
                    }
                }
            }
            catch(SCTimeoutException)
            {
                awake = false;
                return awake;
            }
          
            return awake;
        }

        /// <summary>
        /// Commands are sent with "#" in front, replies start with "!", and error replies start
        /// with "ERR:". LoggerResponses builds its keywords from the reply prefix.
        /// </summary>
        string ITextLogger.LoggerTransmitPrefix { get { return "#"; } }
        string ITextLogger.LoggerResponsePrefix { get { return "!"; } }
        string ITextLogger.LoggerResponseErrorPrefix { get { return "ERR:"; } }
        /// <summary>
        /// Passes no owner, so the port connect gets a null window.
        /// </summary>
        public bool Connect()
        {
            return Connect(null);
        }

        //*****************************************************
        //ripped out of wake up routine as it is comms layer code
        //exceptions may be thrown
        //needs wrapping
        //*****************************************************
        public bool Connect(object owner)
        {
            // Tries at most three times. After a failed first or second try the user is asked
            // whether to retry, and No ends the loop. After a failed third try a retries-exceeded
            // message is shown instead. A SerialCommsException propagates at once; any other
            // exception ends the loop and is rethrown after it. CheckAwake is cleared only on
            // success.
            Exception err = null;
            bool connected = false;
            string header = XiLogRes.GetResourceString("srXiLogLogger");
            string failedConn = XiLogRes.GetResourceString("srFailedToConnect");
            failedConn = failedConn + "\r\n" + XiLogRes.GetResourceString("srDoYouWantTryAgain");
            CheckAwake = true ;

            for (int retry = 0; retry < 3; retry++)
            {
                try
                {
                    bool returnCode = Connect(owner as IWin32Window, Port);
                    err = null;
                    if (returnCode)
                    {
                        CheckAwake = false ;
                        connected = true;
                        break;
                    }
                    else
                    {
                        err = null;
                        if (retry < 2)
                        {
                            if (ModelessMessageBox.Show(failedConn, header, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No)
                            {
                                break; // don't want to try again
                            }
                            else
                            {
                                System.Windows.Forms.Application.DoEvents();
                            }
                        }
                        else
                        {
                            failedConn = XiLogRes.GetResourceString("srConnectionRetriesExceeded");
                            ModelessMessageBox.Show(failedConn, header, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                            System.Windows.Forms.Application.DoEvents();
                            break; // don't want to try again
                        }
                    }
                }
                catch (SerialCommsException exp)
                {
                    throw exp;
                }
                catch (Exception exp)
                {
                    err = exp;
                    break;
                }
            }

            //make sure we actually leave the method returning the correct value
            if (err != null) throw err;

            //set the cursor back to the default
            //(due to cut'n'paste from CommsLayer no data may be available and 
            //cursor may be undesirable!
            Cursor.Current = Cursors.Default;

            return connected;
        }

        /// <summary>
        /// Non-serial links report success without doing anything. An open port is closed first so
        /// base.Connect starts from a disconnected state. The lock keeps the connect and the
        /// build-option reads on one thread at a time for this instance.
        /// </summary>
        public override bool Connect(IWin32Window owner, int iPortNo)
        {
            if ( !IsSerial ) return true;
            bool bConnectOk = false;

            if (IsSerial && SerialPort.IsConnected)
                SerialPort.Disconnect();

            lock (this)
            {
                bConnectOk = base.Connect(owner, iPortNo);

                // The internal queries below run with response events suppressed and off the
                // background thread. The finally restores the earlier threading setting and
                // re-enables events even if a read throws.
                m_bSupressEvents = true;
                bool UseMT = UseMultiThreadingForResponseEvents;
                UseMultiThreadingForResponseEvents = false;
                try
                {
                    // LoggerDescription throws LoggerDataNotYetRetrievedException on serial links
                    // when no logger-information reply is stored. That exception, like any failed
                    // read here, lands in the catch and turns the connect result into false.
                    if (bConnectOk) //obtain build options
                    {
                        try
                        {
                            // The build options come from a word in device memory, and
                            // m_LoggerType takes them as packed flags. HasInternalTransducer and
                            // Is8BitA2DOnly then read from these flags. The type itself is rebuilt
                            // from the description first, so the flags are kept on the new type.
                            m_LoggerType = new LoggerType(((ILogger)this).LoggerDescription);
                            m_LoggerType.PackedValues =
                                ReadEEWord(BoardProperties.BoardType.Ignore,
                                           XiLogEEMemoryLocations.HardwareBuildOptions);
                            // Called here for its side effect of caching the version in
                            // m_SWVersion, which decides board addressing in the memory and
                            // calibration methods.
                            GetSoftwareVersion();
                        }
                        catch { bConnectOk = false; }
                    }
                }
                finally
                {
                    UseMultiThreadingForResponseEvents = UseMT;
                    m_bSupressEvents = false;
                }
            }
            return bConnectOk;
        }

        /// <summary>
        /// Lower-cases the text and strips every "x", so "0x1A2B" becomes "01a2b". The leading zero
        /// that remains does not change the parsed value.
        /// </summary>
        private static string RemoveHex(string number)
        {
            number = number.ToLower();
            int i = number.IndexOf('x');
            if (i != -1)
            {
                number = number.Replace("x", "");
            }
            return number;
        }

        /// <summary>
        /// AllowHexSpecifier parses digits only, which is why the prefix is stripped first:
        /// "0x1A2B" gives 6699.
        /// </summary>
        private static uint HextoUInt(string hex)
        {
            return uint.Parse(RemoveHex(hex), System.Globalization.NumberStyles.AllowHexSpecifier);
        }

        /// <summary>
        /// Writes upper-case hex digits with no prefix, so 6699 gives "1A2B".
        /// </summary>
        private static string UInttoHex(uint value)
        {
            return value.ToString("X");
        }

        /// <summary>
        /// Expects day, month and year separated by slashes. The year field counts years after
        /// 2000. Fewer than three fields throws IndexOutOfRangeException, and non-numeric fields
        /// throw FormatException.
        /// </summary>
        private DateTime GetDate(string date)
        {
            string[] s = date.Split('/');

            int year = int.Parse(s[2]) + 2000;
            return new DateTime(year, int.Parse(s[1]), int.Parse(s[0]));
        }

        /// <summary>
        /// Throws only for a serial link whose port object exists but is not connected. Non-serial
        /// links, or a null port, pass silently.
        /// </summary>
        public void CheckConnected()
        {
            if (IsSerial
             && SerialPort != null
             && !SerialPort.IsConnected)
            {
                throw new Exception(XiLogRes.GetResourceString("srNotConnected"));
            }
        }

        /// <summary>
        /// Passes the flag's name as the command name along with the flag, then applies the same
        /// serial and non-serial result rules as the private overload.
        /// </summary>
        public override bool SendCommand(string cmd, TextLoggerCommandFlags flag)
        {
            return ProcessSendResult(base.SendCommand(cmd, flag.ToString(), flag, true), cmd);
        }

        private bool SendCommand(string cmd, XiLogLoggerCmdFlags flag)
        {
            return ProcessSendResult(base.SendCommand(cmd, flag), cmd);
        }

        /// <summary>
        /// On serial links a failed send throws, with the command text appended to the localized
        /// message, so callers only ever see true there. On other links the result is forced to
        /// false, which sends every query method down its fallback path.
        /// </summary>
        private bool ProcessSendResult(bool result, String cmd)
        {
            if (IsSerial)
            {
                if (!result)
                {
                    string err = XiLogRes.GetResourceString("srFailedToSend");
                    err += cmd;
                    throw new Exception(err);
                }
            }
            else result = false;
            return result;
        }

        /// <summary>
        /// Returns the args of the last reply stored under the flag, or null when no response
        /// object or no reply exists.
        /// </summary>
        private object GetResponse(XiLogLoggerCmdFlags flag)
        {
            TextLoggerResponse txtresp = base.GetXiLogBaseResponse(flag);
            if (txtresp != null)
                return txtresp.LastResponseEventArgs;

            return null;
        }


        /// <summary>
        /// Joins the reply parameters with commas: ["a","b"] gives "a,b". A leading empty parameter
        /// adds no comma, so ["","b"] gives "b". A missing reply or a reply of another args type
        /// gives an empty string.
        /// </summary>
        private string GetStringResponse(XiLogLoggerCmdFlags flag)
        {
            string str = "";
            object p = GetResponse(flag);
            if (p != null)
            {
                TextLoggerResponseEventArgs res = p as TextLoggerResponseEventArgs;
                if (res != null)
                {
                    foreach (string s in res.Parameters)
                    {
                        if (str.Length > 0) str += ",";
                        str += s;
                    }
                }
            }
            return str;
        }

        /// <summary>
        /// Unlike GetStringResponse, this keeps the parameters separate and returns null, not an
        /// empty array, when there is no reply.
        /// </summary>
        private string[] GetStringResponses(XiLogLoggerCmdFlags flag)
        {
            string[] str = null;
            object p = GetResponse(flag);
            if (p != null)
            {
                TextLoggerResponseEventArgs res = p as TextLoggerResponseEventArgs;
                if (res != null)
                {
                    str = res.Parameters;
                }
            }
            return str;
        }

        public bool WaitForCommand(XiLogLoggerCmdFlags eCommandFlag)
        {
            return base.WaitForCommand(eCommandFlag);
        }

        /// <summary>
        /// Looks up the response object by flag. The as-cast yields null when the entry holds
        /// another type.
        /// </summary>
        protected TextLoggerResponse GetXiLogResponse(XiLogLoggerCmdFlags eFlag)
        {
            return m_objResponses[eFlag] as TextLoggerResponse;
        }

        /// <summary>
        /// Both outputs start as NaN and keep that value when the send fails, so callers can tell
        /// "not read" from any real voltage.
        /// </summary>
        public bool GetBatteryFailVolts(out double dMainBatteryFailVolts, out double dAuxBatteryFailVolts)
        {
            dMainBatteryFailVolts = Double.NaN;
            dAuxBatteryFailVolts = Double.NaN;
            bool success = false;

            if (SendCommand(LoggerCmd.QueryBatteryFailVoltsCommand(), XiLogLoggerCmdFlags.BatteryFailVolts))
            {
                BatteryFailVoltsResponseEventArgs args = GetXiLogResponse(XiLogLoggerCmdFlags.BatteryFailVolts).LastResponseEventArgs as BatteryFailVoltsResponseEventArgs;
                dMainBatteryFailVolts = args.MainBatteryFailVoltage;
                dAuxBatteryFailVolts = args.AuxBatteryFailVoltage;
                success = true;
            }

            return success;
        }

        /// <summary>
        /// The send result is ignored. A serial failure still surfaces as the exception thrown in
        /// ProcessSendResult.
        /// </summary>
        public void SetBatteryFailVolts(double dMainBatteryFailVolts, double dAuxBatteryFailVolts)
        {
            SendCommand(LoggerCmd.SetBatteryFailVoltsCommand(dMainBatteryFailVolts, dAuxBatteryFailVolts), XiLogLoggerCmdFlags.BatteryFailVolts);
        }

        /// <summary>
        /// Returns -1 when the send reports failure, which happens on non-serial links; otherwise
        /// the count from the stored reply.
        /// </summary>
        public int GetAuxBatteryCounts()
        {
            int counts = -1;
            if (SendCommand(LoggerCmd.QueryAuxBatteryCountsCommand(), XiLogLoggerCmdFlags.AuxBatteryCounts))
            {
                counts = ((AnalogueCountsResponseEventArgs)GetXiLogResponse(XiLogLoggerCmdFlags.AuxBatteryCounts).LastResponseEventArgs).Value;
            }
            return counts;
        }

        /// <summary>
        /// Same pattern as GetAuxBatteryCounts for the main battery, returning -1 on failure.
        /// </summary>
        public int GetMainBatteryCounts()
        {
            int counts = -1;
            if (SendCommand(LoggerCmd.QueryMainBatteryCountsCommand(), XiLogLoggerCmdFlags.MainBatteryCounts))
            {
                counts = ((AnalogueCountsResponseEventArgs)GetXiLogResponse(XiLogLoggerCmdFlags.MainBatteryCounts).LastResponseEventArgs).Value;
            }
            return counts;
        }

        /// <summary>
        /// Checks for printable characters by default.
        /// </summary>
        public string ReadEEString(BoardProperties.BoardType eDestinationBoard, XiLogEEMemoryLocations eAddress, int iMaxLength)
        {
            return ReadEEString(eDestinationBoard, eAddress, iMaxLength, true);
        }

        /// <summary>
        /// DestinationBoard is state on the shared command builder. Every EE read and write here
        /// sets it first, because the base call builds its command from whatever board was set
        /// last. The setting stays in place for later commands that do not set it.
        /// </summary>
        public string ReadEEString(BoardProperties.BoardType eDestinationBoard, XiLogEEMemoryLocations eAddress, int iMaxLength, bool bCheckForPrintableChars)
        {
            LoggerCmd.DestinationBoard = eDestinationBoard;
            return base.ReadEEString(eAddress, iMaxLength, bCheckForPrintableChars);
        }

        public byte ReadEEByte(BoardProperties.BoardType eDestinationBoard, XiLogEEMemoryLocations eAddress)
        {
            LoggerCmd.DestinationBoard = eDestinationBoard;
            return base.ReadEEByte(eAddress);
        }

        public ushort ReadEEWord(BoardProperties.BoardType eDestinationBoard, XiLogEEMemoryLocations eAddress)
        {
            LoggerCmd.DestinationBoard = eDestinationBoard;
            return base.ReadEEWord(eAddress);
        }

        public uint ReadEEDWord(BoardProperties.BoardType eDestinationBoard, XiLogEEMemoryLocations eAddress)
        {
            LoggerCmd.DestinationBoard = eDestinationBoard;
            return base.ReadEEDWord(eAddress);
        }

        public bool WriteEEString(BoardProperties.BoardType eDestinationBoard, XiLogEEMemoryLocations eAddress, int iMaxLength, string strValue)
        {
            LoggerCmd.DestinationBoard = eDestinationBoard;
            return base.WriteEEString(eAddress, iMaxLength, strValue);
        }

        public bool WriteEEByte(BoardProperties.BoardType eDestinationBoard, XiLogEEMemoryLocations eAddress, byte bValue)
        {
            LoggerCmd.DestinationBoard = eDestinationBoard;
            return base.WriteEEByte(eAddress, bValue);
        }

        public bool WriteEEWord(BoardProperties.BoardType eDestinationBoard, XiLogEEMemoryLocations eAddress, ushort iValue)
        {
            LoggerCmd.DestinationBoard = eDestinationBoard;
            return base.WriteEEWord(eAddress, iValue);
        }

        public bool WriteEEDWord(BoardProperties.BoardType eDestinationBoard, XiLogEEMemoryLocations eAddress, uint iValue)
        {
            LoggerCmd.DestinationBoard = eDestinationBoard;
            return base.WriteEEDWord(eAddress, iValue);
        }

        /// <summary>
        /// For software 3.1 or earlier the board is forced to Ignore. Otherwise the board left by
        /// the last caller of DestinationBoard is used.
        /// </summary>
        protected override bool WriteMemory(uint iAddress, int iDataLength, int iRAMPage, byte[] arData)
        {
            if (IsSoftwareVersion3Pt1OrEarlier) LoggerCmd.DestinationBoard = BoardProperties.BoardType.Ignore;
            return base.WriteMemory(iAddress, iDataLength, iRAMPage, arData);
        }

        /// <summary>
        /// Passes straight through to the base read with no board handling.
        /// </summary>
        protected override byte[] ReadMemory(uint iAddress, int iDataLength, int iRAMPage)
        {
            // this  is here for future compatibility
            return base.ReadMemory(iAddress, iDataLength, iRAMPage);
        }

        /// <summary>
        /// Sends through base.SendCommand rather than the local overload, so a failed send returns
        /// null here instead of throwing. A reply whose args are not MemReadResponseEventArgs also
        /// gives null.
        /// </summary>
        protected byte[] ReadMemory(BoardProperties.BoardType board, uint iAddress, int iDataLength, int iRAMPage)
        {
            if (IsSoftwareVersion3Pt1OrEarlier)
            {
                LoggerCmd.DestinationBoard = BoardProperties.BoardType.Ignore;
            }
            else LoggerCmd.DestinationBoard = board;
            
            byte[] response = null;
            string cmd = LoggerCmd.QueryRAMMemoryCommand(iAddress, iDataLength, iRAMPage);

            if (base.SendCommand(cmd, TextLoggerCommandFlags.ReadMemory))
            {
                object obj = GetTextResponse(TextLoggerCommandFlags.ReadMemory).LastResponseEventArgs;
                MemReadResponseEventArgs resp = obj as MemReadResponseEventArgs;
                if (resp != null)
                {
                    response = resp.Buffer;
                }
            }
            return response;
        }

        /// <summary>
        /// Returns -1 when the send fails; otherwise the total from the stored flow-total reply.
        /// </summary>
        public int GetFlowTotal(BoardProperties.BoardType eDestinationBoard)
        {
            int flowtotal = -1;
            if (SendCommand(LoggerCmd.QueryFlowTotalCommand(eDestinationBoard), XiLogLoggerCmdFlags.FlowTotal))
            {
                flowtotal = ((FlowTotalResponseEventArgs)GetXiLogResponse(XiLogLoggerCmdFlags.FlowTotal).LastResponseEventArgs).FlowTotal;
            }
            return flowtotal;
        }

        public bool SetFlowTotal(BoardProperties.BoardType eDestinationBoard, int iValue)
        {
            return SendCommand(LoggerCmd.SetFlowTotalCommand(eDestinationBoard, iValue), XiLogLoggerCmdFlags.FlowTotal);
        }


        /// <summary>
        /// Reads without selecting a board.
        /// </summary>
        public LoggerCurrentValuesArgs ReadAllValues()
        {
            return ReadAllValues(BoardProperties.BoardType.Ignore);
        }
        /// <summary>
        /// Returns the Clone() of the stored args rather than the stored object itself. On
        /// non-serial links the result is always a new default args object, never null. On serial
        /// links a failed send throws before this point.
        /// </summary>
        public LoggerCurrentValuesArgs ReadAllValues(BoardProperties.BoardType eDestinationBoard)
        {
            LoggerCurrentValuesArgs args = null;
            string cmd = LoggerCmd.QueryReadAllValuesCommand(eDestinationBoard);
                
            if (SendCommand(cmd, XiLogLoggerCmdFlags.LoggerCurrentValues))
            {
                args = GetXiLogResponse(XiLogLoggerCmdFlags.LoggerCurrentValues).LastResponseEventArgs.Clone() as LoggerCurrentValuesArgs;
            }
            if (!IsSerial)
            {
                args = new LoggerCurrentValuesArgs();
            }

            return args;
        }

        /// <summary>
        /// Initial delays under 30 seconds are rejected before any base work: 29 s throws and 30 s
        /// is accepted. The message is the localized prefix followed by "30".
        /// </summary>
        public override bool SignalTest(
            ref TimeSpan tsInitialDelay,
            ref TimeSpan tsSampleInterval,
            ref int iMaxSamples,
            ref TimeSpan tsTotalTimeForTest)
        {
            if ( tsInitialDelay.TotalSeconds < 30 )
            {
                throw new Exception( string.Format( "{0}{1}", GetResourceString( "srMinDelay" ), "30" ) );
            }
            return base.SignalTest( ref tsInitialDelay, ref tsSampleInterval, ref iMaxSamples, ref tsTotalTimeForTest );
        }

        /// <summary>
        /// A missing reading or a negative strength both give 0.
        /// </summary>
        public int GetSignalStrength()
        {
            LoggerCurrentValuesArgs args = ReadAllValues(BoardProperties.BoardType.Ignore);

            if (args != null && args.SignalStrength >= 0)
            {
                return args.SignalStrength;
            }
            return 0;
        }

        /// <summary>
        /// Returns true in both branches; a failed send is reported only through the outputs,
        /// TimeSpan.MaxValue and false.
        /// </summary>
        public bool GetMessageTransmitTime(out TimeSpan tsTransmissionTime, out bool bEnabled)
        {
            if (SendCommand(LoggerCmd.QueryMessageTransmitTimeCommand(), XiLogLoggerCmdFlags.MessageTransmitTime))
            {
                MessageReceiveTimeResponseEventArgs args = GetXiLogResponse(XiLogLoggerCmdFlags.MessageTransmitTime).LastResponseEventArgs as MessageReceiveTimeResponseEventArgs;
                tsTransmissionTime = args.ReceiveTime;
                bEnabled = args.Enabled;
            }
            else
            {
                tsTransmissionTime = TimeSpan.MaxValue;
                bEnabled = false;
            }
            return true;
        }

        public void SetMessageTransmitTime(TimeSpan tsTransmissionTime, bool bEnabled)
        {
            SendCommand(LoggerCmd.SetMessageTransmitTimeCommand(tsTransmissionTime, bEnabled), XiLogLoggerCmdFlags.MessageTransmitTime);
        }

        /// <summary>
        /// Software 3.1 or earlier takes the auto-calibration reading instead, which also drops the
        /// board selection.
        /// </summary>
        public int GetAnalogueValue(BoardProperties.BoardType board)
        {
            if (!IsSoftwareVersion3Pt1OrEarlier)
            {
                int counts = -1;
                string cmd = LoggerCmd.GetQueryAnalogueValueCommand(board);

                if (SendCommand(cmd, XiLogLoggerCmdFlags.AnalogueValue))
                    counts = ((AnalogueCountsResponseEventArgs)GetXiLogResponse(XiLogLoggerCmdFlags.AnalogueValue).LastResponseEventArgs).Value;
                return counts;
            }
            else return SetAutoCalibration(board);
        }
        
        /// <summary>
        /// For software 3.1 or earlier, success means an analogue reading above 0. For later
        /// versions the zero command is picked by version and sent. Success is then reported
        /// without reading a reply, since a failed serial send throws.
        /// </summary>
        public bool SendAutoCalibration(BoardProperties.BoardType a_enDestinationBoardType)
        {
            bool bSuccess = false;

            if (IsSoftwareVersion3Pt1OrEarlier)
            {
                bSuccess = GetAnalogueValue(a_enDestinationBoardType) > 0;
            }
            else
            {
                string cmd = "";
                if (IsSoftwareVersionLaterThan3Pt1)
                {
                    cmd = LoggerCmd.QueryAutoZeroLaterThan3pt1(a_enDestinationBoardType);
                }
                else
                {
                    cmd = LoggerCmd.QueryAutoZero3pt1orEarlier(a_enDestinationBoardType);
                }

                SendCommand(cmd, XiLogBaseCommandFlags.ZeroCommand);

                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// Returns -1 when the send fails, otherwise the count from the stored auto-calibration
        /// reply.
        /// </summary>
        public int SetAutoCalibration(BoardProperties.BoardType eBoardNum)
        {
            int autoCalibration = -1;
            // Units at software 3.1 or earlier do not take a board selection.
            if (IsSoftwareVersion3Pt1OrEarlier) eBoardNum = BoardProperties.BoardType.Ignore;

            if (SendCommand(LoggerCmd.GetQueryAutoCalibrationCommand(eBoardNum), XiLogLoggerCmdFlags.AutoCalibration))
                autoCalibration = ((AnalogueCountsResponseEventArgs)GetXiLogResponse(XiLogLoggerCmdFlags.AutoCalibration).LastResponseEventArgs).Value;

            return autoCalibration;
        }

        /// <summary>
        /// Exposes the instance that Connect rebuilds. GetLoggerType, by contrast, builds a new one
        /// on each call.
        /// </summary>
        public LoggerType CurrentLoggerType { get { return m_LoggerType; } }

        /// <summary>
        /// Both channel counts come from m_LoggerType, so they stay at the Unknown type's values
        /// until Connect has run.
        /// </summary>
        protected override int GetAnalogueChannelCount()
        {
            return m_LoggerType.NumberAnalogueChannels;
        }

        protected override int GetDigitalChannelCount()
        {
            return m_LoggerType.NumberDigitalChannels;
        }

        /// <summary>
        /// On a failed send the ref arguments keep the values the caller passed in.
        /// </summary>
        public void GetAnalogueChannelConfigDetails(BoardProperties.BoardType eBoardNum, ref double a_dblOffset, ref double a_dblPCAL)
        {
            if (SendCommand(LoggerCmd.GetQueryAnalogueChannelConfigCommand(eBoardNum), XiLogLoggerCmdFlags.AnalogueChannelConfig))
            {
                AnalogueChannelArgs args = GetXiLogResponse(XiLogLoggerCmdFlags.AnalogueChannelConfig).LastResponseEventArgs as AnalogueChannelArgs;
                a_dblOffset = args.ZeroOffset;
                a_dblPCAL = args.Sensitivity;
            }
        }

        /// <summary>
        /// Returns the stored args object itself, not a clone, or null when the send fails.
        /// </summary>
        public AnalogueChannelArgs GetAnalogueChannelConfigDetails(BoardProperties.BoardType eBoardNum)
        {
            if (SendCommand(LoggerCmd.GetQueryAnalogueChannelConfigCommand(eBoardNum), XiLogLoggerCmdFlags.AnalogueChannelConfig))
            {
                return GetXiLogResponse(XiLogLoggerCmdFlags.AnalogueChannelConfig).LastResponseEventArgs as AnalogueChannelArgs;
            }
            return null;
        }

        /// <summary>
        /// Returns a Clone() of the stored args, or null when the send fails.
        /// </summary>
        public DigitalChannelArgs GetDigitalChannelConfig(BoardProperties.BoardType eDestinationBoard)
        {
            DigitalChannelArgs dca = null;
            if (SendCommand(LoggerCmd.QueryDigitalChannelConfigCommand(eDestinationBoard), XiLogLoggerCmdFlags.DigitalChannelConfig))
            {
                dca = GetXiLogResponse(XiLogLoggerCmdFlags.DigitalChannelConfig).LastResponseEventArgs.Clone() as DigitalChannelArgs;
            }
            return dca;
        }

        /// <summary>
        /// An empty command from the builder counts as success without sending anything.
        /// </summary>
        public bool SetAnalogueChannelConfig(AnalogueChannelArgs args, BoardProperties.BoardType eBoardNum)
        {
            string cmd = LoggerCmd.SetAnalogueChannelConfigCommand(args, eBoardNum);
            if (cmd.Length == 0) return true;

            return SendCommand(cmd, XiLogLoggerCmdFlags.AnalogueChannelConfig);
        }

        /// <summary>
        /// An empty command is skipped silently, and the send result is not returned.
        /// </summary>
        public void SetDigitalChannelConfig(BoardProperties.BoardType eBoardNum, DigitalChannelArgs objDigitalChannelArgs)
        {
            string cmd = LoggerCmd.SetDigitalChannelConfigCommand(eBoardNum, objDigitalChannelArgs);
            if (cmd.Length > 0)
                SendCommand(cmd, XiLogLoggerCmdFlags.DigitalChannelConfig);
        }

        /// <summary>
        /// On serial success it returns a Clone() of the stored reply and renames m_LoggerType to
        /// its description. In every other case it returns a new default args object, so the return
        /// is never null.
        /// </summary>
        public virtual LoggerInformationResponseEventArgs GetLoggerInformation()
        {
            LoggerInformationResponseEventArgs ret = null;
            if (SendCommand(LoggerCmd.QueryLoggerInformationCommand(), TextLoggerCommandFlags.LoggerInformation))
            {
                if (IsSerial)
                {
                    ret = GetTextResponse(TextLoggerCommandFlags.LoggerInformation).LastResponseEventArgs.Clone() as LoggerInformationResponseEventArgs;
                    m_LoggerType.Name = ret.LoggerDescription;
                }
            }
            if (ret == null) ret = new LoggerInformationResponseEventArgs();

            return ret;
        }

        /// <summary>
        /// Because GetLoggerInformation never returns null, this builds a LoggerType on every call.
        /// After a failed query the type is built from a default args object's description.
        /// </summary>
        public LoggerType GetLoggerType()
        {
            LoggerInformationResponseEventArgs args = GetLoggerInformation();
            if (args != null)
            {
                return new LoggerType(args.LoggerDescription);
            }
            return null;
        }

        /// <summary>
        /// Returns the reply parameters joined with commas, or an empty string when the send fails.
        /// </summary>
        public string GetHostNumber(int number)
        {
            string hostNumber = "";
            if (SendCommand(LoggerCmd.GetHostNumber(number), XiLogLoggerCmdFlags.HostNumber))
            {
                hostNumber = GetStringResponse(XiLogLoggerCmdFlags.HostNumber);
            }
            return hostNumber;
        }

        /// <summary>
        /// Same pattern as GetHostNumber, using the alarm-number command and reply.
        /// </summary>
        public string GetAlarmPhoneNumber(int number)
        {
            string phoneNumber = "";
            if (SendCommand(LoggerCmd.GetAlarmPhoneNumber(number), XiLogLoggerCmdFlags.AlarmNumber))
            {
                phoneNumber = GetStringResponse(XiLogLoggerCmdFlags.AlarmNumber);
            }

            return phoneNumber;
        }

        public void SetHostNumber(int number, string phoneNumber)
        {
            SendCommand(LoggerCmd.SetHostNumber(number, phoneNumber), XiLogLoggerCmdFlags.HostNumber);
        }

        public void SetAlarmNumber(int number, string phoneNumber)
        {
            SendCommand(LoggerCmd.SetAlarmNumber(number, phoneNumber), XiLogLoggerCmdFlags.AlarmNumber);
        }

        public StartEndDaysArgs GetStandby()
        {
            if (SendCommand(LoggerCmd.GetStandby(), XiLogLoggerCmdFlags.Standby))
            {
                object p = GetResponse(XiLogLoggerCmdFlags.Standby);
                if (p != null)
                {
                    return p as StartEndDaysArgs;
                }
            }
            return null;
        }

        /// <summary>
        /// Parses the joined reply as an integer. No reply, or an empty one, gives 0.
        /// </summary>
        public int GetAlarmStandby()
        {
            string res = "";
            if ( SendCommand( LoggerCmd.GetAlarmStandby(), XiLogLoggerCmdFlags.AlarmStandy ) ) 
            {
                res = GetStringResponse( XiLogLoggerCmdFlags.AlarmStandy );
            }

            if ( res.Length > 0 ) return int.Parse(res);
            return 0;
        }

        /// <summary>
        /// The args object's ToString() output is the text the builder puts into the command.
        /// </summary>
        public void SetStandby(StartEndDaysArgs args)
        {
            SendCommand(LoggerCmd.SetStandby(args.ToString()), XiLogLoggerCmdFlags.Standby);
        }

        public void SetAlarmStandby(int mins)
        {
            SendCommand(LoggerCmd.SetAlarmStandby(mins), XiLogLoggerCmdFlags.AlarmStandy);
        }

        /// <summary>
        /// Makes two GDP queries, one at an earliest and one at a latest probe date. The first
        /// parameter of each reply is parsed as a date. It returns [start, end] only when both
        /// replies have parameters, and null otherwise.
        /// </summary>
        public DateTime[] GetLogDateRange()
        {
            DateTime start = new DateTime(2000, 1, 2, 0, 0, 0, 0);
            DateTime end   = new DateTime(2099, 12, 31, 0, 0, 0, 0);
            string cmd = LoggerCmd.GetGDP(start);

            if (SendCommand(cmd, XiLogLoggerCmdFlags.GDP))
            {
                string[] strings = GetStringResponses(XiLogLoggerCmdFlags.GDP);
                if (strings != null && strings.Length > 0)
                {
                    start = GetDate(strings[0]);
                    cmd = LoggerCmd.GetGDP(end);
                    if (SendCommand(cmd, XiLogLoggerCmdFlags.GDP))
                    {
                        strings = GetStringResponses(XiLogLoggerCmdFlags.GDP);
                        if (strings != null && strings.Length > 0)
                        {
                            end = GetDate(strings[0]);
                            DateTime[] dt = new DateTime[2];
                            dt[0] = start;
                            dt[1] = end;
                            return dt;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Needs at least three reply parameters: index 1 is the RAM page in decimal and index 2 is
        /// the start address in hex. Software 3.1 or earlier uses the command without a board.
        /// </summary>
        private bool GetStartAddressGDP(BoardProperties.BoardType board, DateTime dt, ref uint address, ref int page)
        {
            string cmd;
            if (IsSoftwareVersion3Pt1OrEarlier)
                cmd = LoggerCmd.GetGDP(dt);
            else cmd = LoggerCmd.GetGDP(board, dt);

            if (SendCommand(cmd, XiLogLoggerCmdFlags.GDP))
            {
                string[] strings = GetStringResponses(XiLogLoggerCmdFlags.GDP);
                if (strings != null && strings.Length > 2)
                {
                    page = int.Parse(strings[1]);
                    address = HextoUInt(strings[2]);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads in packets of 60 bytes, shrinking the last packet to what is left. With a buffer
        /// size of 150 it reads 60, 60 and then 30 bytes, leaving rest at 0. With 120 it reads 60
        /// twice and stops. Each packet advances the address by its length within the same page.
        /// </summary>
        public DailyReportArgs GetLogDataSerial(BoardProperties.BoardType board, DateTime dt)
        {
            uint address = 0;
            int page = 0;
            string err ;

            // Get the start address of the day (get address on Daily Event Report
            if ( !GetStartAddressGDP( board, dt, ref address, ref page ) )
            {
                err = String.Format( XiLogRes.GetResourceString( "srFailedToGetData" ), board.ToString(), dt.ToString() );
                throw new Exception( err );
            }

            DailyReportArgs dra = new DailyReportArgs( dt );
            int bufferSize = dra.BufferSize; // size of logger hardware 
            int bufferPos = 0;

            int bytesinpacket = 60;
            int rest = bufferSize;

            ArrayList results = new ArrayList();
            do
            {
                byte[] buffer = ReadMemory(board, address, bytesinpacket, page);
                results.AddRange(buffer);

                address += (uint)bytesinpacket;
                if ( rest <= bufferSize ) rest -= bytesinpacket;
                bufferPos += bytesinpacket;
                if ( rest < bytesinpacket ) bytesinpacket = rest;
            }
            while (rest > 0);

            dra.PopulateDay(results);
            return dra;
        }

        /// <summary>
        /// Sends the request with the final-form flag false. The reply is stored under RDRF, but
        /// this method does not read it.
        /// </summary>
        public void GetRDRF(BoardProperties.BoardType board, DateTime date)
        {
            string cmd = LoggerCmd.GetRDR(board, date, false);
            SendCommand(cmd, XiLogLoggerCmdFlags.RDRF);
        }

        /// <summary>
        /// Sends the same request with the flag set to true, stored under RDRP.
        /// </summary>
        public void GetRDRP(BoardProperties.BoardType board, DateTime date)
        {
            string cmd = LoggerCmd.GetRDR(board, date, true);
            SendCommand(cmd, XiLogLoggerCmdFlags.RDRP);
        }

        /// <summary>
        /// Only the hours, minutes and seconds of the span are kept; whole days are dropped. For
        /// example, 1 day 2:03:04 with advance true sends "TC=+02:03:04". The send uses the base TC
        /// flag, not the TC value of this file's enum.
        /// </summary>
        private bool SetTimeTC(TimeSpan ts, bool advance)
        {
            //strip out any dates - just time
            DateTime dt = new DateTime(2000, 1, 1, ts.Hours, ts.Minutes, ts.Seconds, 0);
            string cmd = String.Format("{0}={1}{2}", "TC", advance ? "+" : "-", dt.ToString("HH:mm:ss"));
           
            return SendCommand(cmd, TextLoggerCommandFlags.TC);
        }

        public bool SetTimeAdvance(TimeSpan ts)
        {
            return SetTimeTC(ts, true);
        }

        public bool SetTimeRetard(TimeSpan ts)
        {
            return SetTimeTC(ts, false);
        }

        /// <summary>
        /// Returns the stored reply as StartEndDaysArgs. It returns null when the send fails or the
        /// reply is of another type.
        /// </summary>
        public StartEndDaysArgs GetEventWindow()
        {
            if (SendCommand(LoggerCmd.GetEventWindow(), XiLogLoggerCmdFlags.EventWindow))
            {
                object p = GetResponse(XiLogLoggerCmdFlags.EventWindow);
                if (p != null)
                {
                    return p as StartEndDaysArgs;
                }
            }
            return null;
        }

        public void SetEventWindow(StartEndDaysArgs args)
        {
            SendCommand(LoggerCmd.SetEventWindow(args.ToString()), XiLogLoggerCmdFlags.EventWindow);
        }

        /// <summary>
        /// Fills the caller's Triggers object from the joined reply. On an empty or missing reply
        /// the object is left unchanged.
        /// </summary>
        public void GetDailyEventTriggers(BoardProperties.BoardType board, bool IsAnalogue, Triggers triggers)
        {
            string cmd = LoggerCmd.GetDailyEventTrigger(IsAnalogue, board);
            if (SendCommand(cmd, XiLogLoggerCmdFlags.DailyEventTrigger))
            {
                string s = GetStringResponse(XiLogLoggerCmdFlags.DailyEventTrigger);
                if (s.Length > 0)
                    triggers.Parse(s);
            }
        }

        public void SetDailyEventTriggers(BoardProperties.BoardType board, bool IsAnalogue, Triggers triggers)
        {
            string cmd = LoggerCmd.SetDailyEventTrigger(board, IsAnalogue, triggers);
            SendCommand(cmd, XiLogLoggerCmdFlags.DailyEventTrigger);
        }

        /// <summary>
        /// Same as the daily version, with the windowed-trigger command and reply flag.
        /// </summary>
        public void GetWindowedEventTriggers(BoardProperties.BoardType board, bool IsAnalogue, Triggers triggers)
        {
            string cmd = LoggerCmd.GetWindowedEventTrigger(IsAnalogue, board);
            if (SendCommand(cmd, XiLogLoggerCmdFlags.WindowedEventTrigger))
            {
                string s = GetStringResponse(XiLogLoggerCmdFlags.WindowedEventTrigger);
                if (s.Length > 0)
                    triggers.Parse(s);
            }
        }

        public void SetWindowedEventTriggers(BoardProperties.BoardType board, bool IsAnalogue, Triggers triggers)
        {
            string cmd = LoggerCmd.SetWindowedEventTrigger(board, IsAnalogue, triggers);
            SendCommand(cmd, XiLogLoggerCmdFlags.WindowedEventTrigger);
        }

        public void SetFlashFiringTable(int Index, int Value)
        {
            SendCommand(LoggerCmd.SetFlashFiringTable(Index, Value), XiLogLoggerCmdFlags.FlashFiringTable);
        }

        /// <summary>
        /// Returns the table values joined with commas, or null when the send fails or no reply is
        /// stored.
        /// </summary>
        public string GetFlashFiringTable()
        {
            if (SendCommand(LoggerCmd.GetFlashFiringTable(), XiLogLoggerCmdFlags.FlashFiringTable))
            {
                object p = GetResponse(XiLogLoggerCmdFlags.FlashFiringTable);
                if (p != null)
                {
                    return string.Join(",", ((Args.FlashFiringEventArgs)p).Values);
                }
            }
            return null;
        }

    }
}
