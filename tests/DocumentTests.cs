using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml;
using Valmebex.Logger.XiLog.HW.Properties;
using Valmebex.Logger.XiLog.HW.Sensors;
using Valmebex.StandIn;
using Xunit;

namespace Valmebex.Logger.XiLog.HW.Tests
{
    /// <summary>
    /// The configuration document (XiLogProperties) against the logger stand-in.
    /// </summary>
    public class DocumentTests
    {
        // Every query an upload of an XiLog 1A1D sends, with the channel reads and RDA.
        const string Replies =
            "NAME => !NAME=\"Site A\"\nNOTES => !NOTES=\"Note\"\nHN1 => !HN1=\"0123456789\"\nCOMM => !COMM=1\n" +
            "SDAA => !SDAA=30\nAN1 => !AN1=\"0111\"\nAN2 => !AN2=\"0222\"\nSS => !SS=08:00,17:00,1111100\n" +
            "DT => !DT=05/03/24,10:20:30\nMTT => !MTT=07:30,1\nMRT => !MRT=15:45,0\nDES => !DES=06:00,18:00,1010101\n" +
            "CCD1 => !CCD1=1,1,0,0,10,0,1,\"NaturalFlow1\",0\nFT1 => !FT1=1500\nETD1 => !ETD1=0,0\nDETD1 => !DETD1=0,0\n" +
            "CCA1 => !CCA1=1,1,1,0,0,10,1,\"Level1\",0,9\nETA1 => !ETA1=0,0\nDETA1 => !DETA1=0,0\n" +
            "RDA => !RDA=\"Site A\" FLOW=1.5L/S PRESSURE=2.3BAR SIGNAL STRENGTH=17 MAIN BATT=7.1V AUX. BATT=6.9V\n" +
            "RDA1 => !RDA1=\"Site A\" FLOW=1.5L/S PRESSURE=2.3BAR SIGNAL STRENGTH=17 MAIN BATT=7.1V AUX. BATT=6.9V\n";

        /// <summary>
        /// Looks up the message text for a resource id, so the assertions compare against whatever
        /// wording the resources hold rather than against literal text.
        /// </summary>
        static string Res(string id)
        {
            return XiLogProperties.GetResourceString(id);
        }

        /// <summary>
        /// Runs a full upload of a 1A1D document from an already connected logger. The handler
        /// captures anything raised through evtFailed, so Assert.Null fails the test with it
        /// instead of letting the failure pass unnoticed.
        /// </summary>
        static XiLogProperties Uploaded(XiLogLogger logger)
        {
            XiLogProperties doc = new XiLogProperties("XiLog 1A1D");
            Exception failed = null;
            doc.evtFailed += delegate(Exception e) { failed = e; };
            doc.Upload(logger, true);
            Assert.Null(failed);
            return doc;
        }

        static string Summary(XiLogProperties d)
        {
            // Formats under the invariant culture so the expected strings do not depend on the
            // machine's culture. MTT and MRT appear only as the flag plus HH:mm, so their dates
            // are dropped, and the last field is the first digital channel's FCAL_A. For the
            // scripted replies this gives "True 07:30|False 15:45" in the middle and 10 at the
            // end.
            return string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}|{3}|{4}|{5}|{6} {7:HH:mm}|{8} {9:HH:mm}|{10}|{11}|{12}",
                d.Name, d.Notes, d.HostNumber1, d.AlarmNumber1, d.AlarmNumber2, d.AlarmStandby, d.FlagMTT, d.TimeMTT,
                d.FlagMRT, d.TimeMRT, d.GetStandby(), d.GetEventWindow(), d.DigitalChannels[0].FCAL_A);
        }

        // The keys of the set commands sent from index 'from' on.
        static string[] SetKeys(LoggerStandIn device, int from)
        {
            // A command counts as a set command when it contains '='. RE= reads, such as the one
            // Connect sends, are left out. Keys are made distinct and sorted, so the expected
            // arrays are alphabetical and say nothing about send order or repeats. For example,
            // NAME="Site B" gives the key NAME.
            return device.Commands.Skip(from).Where(c => c.Contains("=") && !c.StartsWith("RE="))
                .Select(c => c.Substring(0, c.IndexOf('='))).Distinct().OrderBy(k => k).ToArray();
        }

        [Fact]
        public void TypeBuildsBoardsAndChannelsAndRefusesAnotherType()
        {
            // A 1A1D type builds one board holding one digital channel and then one analogue
            // channel, in that order.
            XiLogProperties doc = new XiLogProperties("XiLog 1A1D");
            Assert.Single(doc.Boards);
            Assert.Equal(new[] { ChannelProperties.ChannelTypeEnum.Digital, ChannelProperties.ChannelTypeEnum.Analogue },
                doc.Channels.Cast<ChannelProperties>().Select(c => c.ChannelType).ToArray());

            // With true, LoadType switches to a 2A2D: two boards and four channels, with the
            // second analogue channel on the slave board.
            doc.LoadType("XiLog 2A2D", true);
            Assert.Equal(2, doc.Boards.Count);
            Assert.Equal(4, doc.Channels.Count);
            Assert.Equal(BoardProperties.BoardType.Slave, doc.AnalogueChannels[1].Board);
            // Every value of LoggerTypeEnum must have an entry in LoggerTypes, in enum order, so
            // an enum value added without a table entry fails here.
            Assert.Equal(Enum.GetValues(typeof(LoggerType.LoggerTypeEnum)).Cast<LoggerType.LoggerTypeEnum>().ToArray(),
                new LoggerTypes().XiLogTypes.Select(t => t.XiLogType).ToArray());

            bool failed = false;
            doc.evtFailed += delegate(Exception e) { failed = true; };
            // With false, a different type is refused. LoadType both raises evtFailed and throws,
            // and the message names the current type and then the requested one.
            Exception ex = Assert.Throws<Exception>(() => doc.LoadType("XiLog 1D", false));
            Assert.Equal(string.Format(Res("srErrLoggerType"), "XiLog 2A2D", "XiLog 1D"), ex.Message);
            Assert.True(failed);
            // The refused load leaves the 2A2D channels as they were.
            Assert.Equal(4, doc.Channels.Count);
        }

        [Fact]
        public void UploadReadsEverySettingAndLeavesTheDocumentClean()
        {
            LoggerStandIn device;
            XiLogLogger logger = StandIn.Connected(Replies, out device);
            XiLogProperties doc = new XiLogProperties("XiLog 1A1D");
            // steps collects the progress texts in order. The first must be srConnecting, the last
            // srFinishing, and the signal strength step must come somewhere between them.
            ArrayList steps = new ArrayList();
            bool complete = false;
            doc.evtUploadStep += delegate(string s) { steps.Add(s); };
            doc.evtUploadComplete += delegate { complete = true; };
            doc.Upload(logger, true);

            Assert.True(complete);
            Assert.Equal(Res("srConnecting"), steps[0]);
            Assert.Equal(Res("srFinishing"), steps[steps.Count - 1]);
            Assert.Contains(Res("srGetSignalStrength"), steps.Cast<string>());
            // Traced from Replies: SDAA=30 gives the alarm standby, the MTT flag 1 reads True and
            // the MRT flag 0 reads False, and the standby and event window come back as the SS and
            // DES reply text.
            Assert.Equal("Site A|Note|0123456789|0111|0222|30|True 07:30|False 15:45|08:00,17:00,1111100|06:00,18:00,1010101|10", Summary(doc));
            // Commissioning is true because COMM replied 1.
            Assert.True(doc.Commissioning);
            Assert.Contains("DT", device.Commands);
            // A Span of 10 comes from the CCA1 reply.
            Assert.Equal(10, doc.AnalogueChannels[0].Span);
            // 17 is the SIGNAL STRENGTH field of the RDA replies.
            Assert.Equal(17, doc.SignalStrengthEx);
            Assert.Equal("SN1234", doc.SerialNumber);
            // A fresh upload leaves nothing marked for download.
            Assert.False(doc.IsDirty);
        }

        // With the internal-transducer build option the analogue sensor is the transducer of the
        // reply's span (10), else the one of the reply's index (1).
        [Theory]
        [InlineData("0100", AnalogueSensors.Transducer_10Bar)]
        [InlineData("0000", AnalogueSensors.Transducer_150mBar)]
        public void UploadPicksTheAnalogueSensorByTheBuildOptions(string buildOptions, int sensor)
        {
            LoggerStandIn device;
            // Adds a scripted answer to RE=0040,2, the build-options read that Connect sends;
            // every other setting comes from Replies.
            XiLogLogger logger = StandIn.Connected(Replies + "RE=0040,2 => !RE=" + buildOptions + "\n", out device);
            Assert.Equal(sensor, Uploaded(logger).AnalogueChannels[0].Sensor.Index);
        }

        [Fact]
        public void DownloadChangesSendsTheEditsAndAnUploadReadsThemBack()
        {
            LoggerStandIn device;
            XiLogLogger logger = StandIn.Connected(Replies, out device);
            XiLogProperties doc = Uploaded(logger);
            DateTime today = DateTime.Today;
            doc.Name = "Site B";
            doc.Notes = "Line 1\r\nLine 2";
            doc.HostNumber1 = "+44987654";
            doc.AlarmNumber1 = "0333";
            doc.AlarmNumber2 = "0444";
            doc.AlarmStandby = 45;
            doc.TimeMTT = today.AddHours(6);
            doc.FlagMRT = true;
            doc.TimeMRT = today.AddHours(18.5);
            doc.Standby.Start = today.AddHours(9);
            doc.Standby.Days.Mask = "0000011";
            doc.EventWindow.End = today.AddHours(20);
            // Clock.IsDirty is set by hand so the download also sends a TC command.
            doc.Clock.IsDirty = true;
            doc.DigitalChannels[0].FCAL_A = 12.5f;
            // mark is the length of the command log before the download, so SetKeys sees only what
            // this download sent.
            int mark = device.Commands.Count;
            Assert.True(doc.DownloadChanges(logger));

            // Only edited groups are sent. COMM, FT1 and CCA1 are missing because nothing touched
            // commissioning, the flow total or the analogue channel, while CCD1 carries the FCAL_A
            // edit.
            Assert.Equal(new[] { "AN1", "AN2", "CCD1", "DES", "HN1", "MRT", "MTT", "NAME", "NOTES", "SDAA", "SS", "TC" }, SetKeys(device, mark));
            Assert.False(doc.IsDirty);
            Assert.True(logger.Connect());
            XiLogProperties back = Uploaded(logger);
            Assert.Equal("Site B|Line 1Line 2|+44987654|0333|0444|45|True 06:00|True 18:30|09:00,17:00,0000011|06:00,20:00,1010101|12.5", Summary(back));

            mark = device.Commands.Count;
            int steps = 0;
            // DownloadAll on a clean document still sends every group, adding COMM, FT1 and CCA1
            // to the earlier keys.
            Assert.True(back.DownloadAll(logger, ref steps, false));
            Assert.Equal(new[] { "AN1", "AN2", "CCA1", "CCD1", "COMM", "DES", "FT1", "HN1", "MRT", "MTT", "NAME", "NOTES", "SDAA", "SS", "TC" }, SetKeys(device, mark));
        }

        [Theory]
        [InlineData("empty", "srErrNameRequired")]
        [InlineData("name", "srErrName")]
        [InlineData("host", "srErrPhoneNumberHost")]
        [InlineData("standby", "srErrStandby")]
        [InlineData("-1", "srErrAlarmStandby")]
        [InlineData("1441", "srErrAlarmStandby")]
        [InlineData("1440", null)]
        [InlineData("mtt", "srNoHostPhoneNumber")]
        [InlineData("mrt", "srNoHostPhoneNumber")]
        [InlineData("channel", "srErrFCAL")]
        public void ValidateRefusesEachFault(string fault, string resource)
        {
            // The baseline of a name and a host number passes Validate, as the 1440 case shows;
            // each case then breaks a single rule.
            XiLogProperties doc = new XiLogProperties("XiLog 1A1D");
            doc.Name = "Site A";
            doc.HostNumber1 = "+44123";
            switch (fault)
            {
                case "empty": doc.Name = ""; break;
                case "name": doc.Name = "Site, A"; break;
                case "host": doc.HostNumber1 = "12AB"; break;
                // A standby whose end comes before its start is refused.
                case "standby": doc.SetStandby("10:00,09:00,1111100"); break;
                // Switching on MTT or MRT with no host number is refused with srNoHostPhoneNumber.
                case "mtt": doc.HostNumber1 = ""; doc.FlagMTT = true; break;
                case "mrt": doc.HostNumber1 = ""; doc.FlagMRT = true; break;
                // Enabling the digital channel with its default calibration fails the FCAL check.
                case "channel": doc.DigitalChannels[0].Enabled = true; break;
                // 1440 minutes is accepted as an alarm standby, while -1 and 1441 are refused.
                default: doc.AlarmStandby = int.Parse(fault); break;
            }
            if (resource == null)
            {
                doc.Validate();
                return;
            }
            Exception ex = Assert.Throws<Exception>(() => doc.Validate());
            // Only the resource text before its first '{' placeholder is compared, because the
            // thrown message fills the placeholders in.
            Assert.Contains(Res(resource).Split('{')[0], ex.Message);
        }

        [Fact]
        public void DownloadOfAnInvalidDocumentFailsBeforeConnecting()
        {
            LoggerStandIn device = StandIn.Attach(StandIn.Identity);
            XiLogLogger logger = new XiLogLogger(CommsType.Serial, StandIn.Port);
            XiLogProperties doc = new XiLogProperties("XiLog 1A1D");
            doc.HostNumber1 = "+44123";
            // 2000 is above the 1440 limit, so validation fails.
            doc.AlarmStandby = 2000;
            Exception failed = null;
            doc.evtFailed += delegate(Exception e) { failed = e; };
            // The return value is true here. The validation failure shows through evtFailed and
            // DownloadPassed, and the empty command log proves nothing reached the device.
            Assert.True(doc.DownloadChanges(logger));
            Assert.StartsWith(Res("srErrValidation"), failed.Message);
            Assert.False(doc.DownloadPassed);
            Assert.Empty(device.Commands);
        }

        [Fact]
        public void SaveXmlThenLoadXmlRoundTripsEverySavedItem()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Runs under a comma-decimal culture, so the round trip holds only if the saved
            // numbers such as 3.9 and 2.5 do not depend on the thread culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                XiLogProperties doc = new XiLogProperties("XiLog 1A1D");
                doc.HostNumber1 = "+44123";
                doc.SetStandby("08:15,17:45,1111100");
                doc.SoftwareVersion.Version = 3.9;
                doc.HardwareVersion = 2.5;
                doc.PressureRating = 20;
                doc.Commissioning = true;
                doc.FlagMTT = true;
                doc.TimeMTT = new DateTime(2024, 3, 5, 7, 30, 0);
                doc.FlagMRT = true;
                // MTT and MRT are given different dates, and the TimeMRT check compares the full
                // DateTime, date included.
                doc.TimeMRT = new DateTime(2024, 3, 6, 15, 45, 0);
                doc.SetEventWindow("06:00,18:00,1010101");
                doc.AlarmStandby = 90;
                doc.AlarmNumber1 = "0111";
                doc.AlarmNumber2 = "0222";
                XmlDocument xml = new XmlDocument();
                XmlElement e = xml.CreateElement("XiLog");
                xml.AppendChild(e);
                doc.SaveXml(e, xml);

                XiLogProperties back = new XiLogProperties("XiLog 1A1D");
                back.LoadXml(e, xml);
                Assert.Equal(3.9, back.SoftwareVersion.Version);
                Assert.Equal(doc.TimeMRT, back.TimeMRT);
                XmlElement again = xml.CreateElement("XiLog");
                back.SaveXml(again, xml);
                // Saving the loaded copy must give the same inner XML, which checks every saved
                // item at once without listing them.
                Assert.Equal(e.InnerXml, again.InnerXml);
                Assert.False(back.IsDirty);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void GetValuesResetAndCopy()
        {
            XiLogProperties doc = new XiLogProperties("XiLog 1A1D");
            doc.Name = "Site A";
            doc.PhoneNumber = "+44700";
            doc.HostNumber1 = "+44123";
            doc.Commissioning = true;
            doc.FlagMTT = true;
            doc.AlarmStandby = 30;
            doc.AlarmNumber1 = "0111";
            ArrayList values = new ArrayList();
            // GetValues appends label and value pairs, which is why each value is found at the
            // index after its label. A 1A1D document gives 26 entries.
            doc.GetValues(values);
            Assert.Equal(26, values.Count);
            Assert.Equal(new object[] { Res("srXiLogLogger"), "XiLog 1A1D", Res("srHostNumber"), "+44123" }, values.GetRange(0, 4).ToArray());
            Assert.Equal(Res("srCommissioningModeOn"), values[values.IndexOf(Res("srCommisioning")) + 1]);
            // MTT shows as srOn followed by the time in the current culture's short time form.
            Assert.Equal(Res("srOn") + " " + doc.TimeMTT.ToShortTimeString(), values[values.IndexOf(Res("srMTT")) + 1]);
            Assert.Equal("30 " + Res("srMinutes"), values[values.IndexOf(Res("srAlarmStandby")) + 1]);
            Assert.Equal("0111", values[values.IndexOf(Res("srAlarmPhoneNumber") + " 1") + 1]);

            XiLogProperties copy = new XiLogProperties();
            // Copy takes the logger type and the settings from doc into a document made without a
            // type.
            copy.Copy(doc);
            Assert.Equal(LoggerType.LoggerTypeEnum.XiLog1A1D, copy.LoggerType.XiLogType);
            Assert.Equal("Site A|+44700|+44123|True|0111", string.Join("|", copy.Name, copy.PhoneNumber, copy.HostNumber1, copy.FlagMTT, copy.AlarmNumber1));

            // Reset clears the settings but keeps PhoneNumber. The copy still has its name
            // afterwards, so the reset does not reach it.
            doc.Reset();
            Assert.Equal("+44700", doc.PhoneNumber);
            Assert.Equal("|||False|0", string.Join("|", doc.Name, doc.HostNumber1, doc.AlarmNumber1, doc.FlagMTT, doc.AlarmStandby));
            Assert.Equal("Site A", copy.Name);
        }

        [Fact]
        public void ReadsLoggerInfoChannelsValuesFlowTotalAndClock()
        {
            LoggerStandIn device;
            XiLogLogger logger = StandIn.Connected(Replies, out device);
            XiLogProperties doc = new XiLogProperties();
            // doc was made without a type, so UploadLoggerInfo sets the type from the ID reply and
            // builds the two channels. The name starts as the type description.
            doc.UploadLoggerInfo(logger);
            Assert.Equal(LoggerType.LoggerTypeEnum.XiLog1A1D, doc.LoggerType.XiLogType);
            Assert.Equal(2, doc.Channels.Count);
            Assert.Equal("XiLog 1A1D", doc.Name);
            Assert.Equal("SN1234", doc.SerialNumber);
            Assert.Equal("3.9", doc.SoftwareVersionText);
            Assert.Equal(2.5, doc.HardwareVersion);
            Assert.Equal(20, doc.PressureRating);
            Assert.True(doc.CheckLoggerType(logger));

            // UploadChannels reads the channel setup, which gives FCAL_A a value of 10 from CCD1.
            doc.UploadChannels(logger);
            Assert.Equal(10f, doc.DigitalChannels[0].FCAL_A);
            // GetCurrentValues takes the quoted site name and MAIN BATT 7.1 from the RDA reply.
            doc.GetCurrentValues(logger);
            Assert.Equal("Site A", doc.Name);
            Assert.Equal(7.1, doc.MainBattery);
            Assert.Equal(17, doc.SignalStrength);
            // The flow total of 1500 comes from the FT1 reply.
            doc.GetFlowTotal(logger);
            Assert.Equal(1500, doc.DigitalChannels[0].FlowTotal);
            // GetClockValues returns the document's own Clock object, and DT is the last command
            // it sends.
            Assert.Same(doc.Clock, doc.GetClockValues(logger));
            Assert.Equal("DT", device.Commands.Last());
        }

        [Fact]
        public void SendRDRRequestsOneReportPerDateAndChannelUpToTheLimit()
        {
            LoggerStandIn device;
            XiLogLogger logger = StandIn.Connected("", out device);
            XiLogProperties doc = new XiLogProperties("XiLog 1A1D");
            ChannelProperties[] channels = doc.Channels.Cast<ChannelProperties>().ToArray();
            DateTime first = new DateTime(2024, 3, 1);
            // 1 to 3 March on two channels is 6 reports, the most allowed.
            Assert.Equal(4, doc.SendRDR(logger, new[] { first, first.AddDays(2) }, channels));
            // Requests go out only for the dates passed, not for the days between them. Each date
            // gets one RDRF for the digital channel and one RDRP for the analogue one, written as
            // dd/MM/yy, and the return value is the number sent.
            Assert.Equal(new[] { "RDRF1=01/03/24", "RDRP1=01/03/24", "RDRF1=03/03/24", "RDRP1=03/03/24" },
                device.Commands.Where(c => c.StartsWith("RDR")).ToArray());

            // 1 to 4 March on two channels is 8 reports, over the limit of 6, so SendRDR throws
            // srMaxSMS and sends nothing: the RDR count stays at 4.
            Exception ex = Assert.Throws<Exception>(() => doc.SendRDR(logger, new[] { first, first.AddDays(3) }, channels));
            Assert.Equal(string.Format(Res("srMaxSMS"), XiLogProperties.MaxRequestDataReportSMS), ex.Message);
            Assert.Equal(4, device.Commands.Count(c => c.StartsWith("RDR")));
        }

        [Fact]
        public void BatteryLifeFollowsTheStandbySchedule()
        {
            XiLogProperties doc = new XiLogProperties("XiLog 1A1D");
            BatteryLifeEstimator estimator = new BatteryLifeEstimator();
            // With no standby set, the estimate is the full five years of 1825 days.
            Assert.Equal(TimeSpan.FromDays(365 * 5), estimator.CalculateBatteryLife(doc));
            doc.SetStandby("08:00,17:00,1111100");
            // About 0.96 mA on average from 13200 mAh: some 571 days.
            Assert.InRange(estimator.CalculateBatteryLife(doc).TotalDays, 568, 574);
            // A window over midnight counts its own 15 hours: about 1.43 mA, some 384 days.
            doc.SetStandby("17:00,08:00,1111100");
            Assert.InRange(estimator.CalculateBatteryLife(doc).TotalDays, 381, 387);
        }
    }
}
