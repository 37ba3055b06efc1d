/*
 * Drives the logger's channel commands and the channel property objects against a device that
 * answers from a reply table and records every command it receives. Sent notes how many commands
 * were recorded before an action and returns only the new ones, so each assertion sees exactly
 * what one call sent. Board1Replies serves board 1's analogue and digital channel with triggers,
 * calibration and flow total. UploadedDocument reads those two channels into a fresh document. The
 * tests cover the CCA and CCD field order, trigger round trips, sending changes versus sending
 * everything, the logging function carried in the channel description, validation texts and XML
 * round trips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using DalleRex.CommonData;
using Valmebex.Logger.XiLog.HW.Args;
using Valmebex.Logger.XiLog.HW.Properties;
using Valmebex.Logger.XiLog.HW.Sensors;
using Valmebex.StandIn;
using Xunit;

namespace Valmebex.Logger.XiLog.HW.Tests
{
    public class ChannelTests
    {
        /// <summary>
        /// Each line pairs a command with its reply. CCA fields run: type, sensor index, unit
        /// index, base, zero offset, span, sensitivity, quoted description, SMS flag, description
        /// index. CCD fields run: type, sensor index, external power, voltage doubler, factor A,
        /// factor B, unit, quoted description, SMS flag.
        /// </summary>
        private const string Board1Replies =
            "CCA1 => !CCA1=1,0,5,0,0,10,100,\"Level1\",0,9\n" +
            "ETA1 => !ETA1=0,0\n" +
            "DETA1 => !DETA1=0,0\n" +
            "ACAL1 => !ACAL1=0\n" +
            "CCD1 => !CCD1=1,0,0,0,10,10,8,\"NaturalFlow1\",0\n" +
            "FT1 => !FT1=1500\n" +
            "ETD1 => !ETD1=0,0\n" +
            "DETD1 => !DETD1=0,0\n";

        /// <summary>
        /// Runs the action and returns the commands it sent.
        /// </summary>
        private static List<string> Sent(LoggerStandIn device, Action action)
        {
            // Commands is only appended to, so everything past this count belongs to the action.
            int n = device.Commands.Count;
            action();
            return device.Commands.Skip(n).ToList();
        }

        /// <summary>
        /// Upload must fill every field from the replies, because the document starts fresh.
        /// </summary>
        private static XiLogProperties UploadedDocument(XiLogLogger logger)
        {
            XiLogProperties doc = new XiLogProperties("XiLog 1A1D");
            doc.AnalogueChannels[0].Upload(logger);
            doc.DigitalChannels[0].Upload(logger);
            return doc;
        }

        [Fact]
        public void AnalogueConfigIsReadFromCcaAndSetAsCca()
        {
            LoggerStandIn device;
            // Board type Slave addresses channel 2. The reply's 2 maps to VOLTAGE and its third
            // field, 5, becomes UnitIndex.
            XiLogLogger logger = StandIn.Connected("CCA2 => !CCA2=2,9,5,1.5,-0.25,10,2.5,\"Level2\",1,9\n", out device);

            AnalogueChannelArgs a = logger.GetAnalogueChannelConfigDetails(BoardProperties.BoardType.Slave);
            Assert.Equal(AnalogueSensorType.AnalogueType.VOLTAGE, a.SensorType);
            Assert.Equal(new object[] { 9, 5, 1.5f, -0.25f, 10f, 2.5f, "Level2", true },
                new object[] { a.SensorIndex, a.UnitIndex, a.BaseValue, a.ZeroOffset, a.Span, a.Sensitivity, a.ChannelDescription, a.SMSReportFlag });

            AnalogueChannelArgs set = new AnalogueChannelArgs();
            // A freshly made args object sends no command, yet the call still returns true.
            Assert.Empty(Sent(device, () => Assert.True(logger.SetAnalogueChannelConfig(set, BoardProperties.BoardType.Master))));

            set.SensorType = AnalogueSensorType.AnalogueType.TRANSDUCER;
            set.SensorIndex = 3;
            set.Units = new DataUnit(DataUnitsEnum.Metres);
            set.BaseValue = 1.5f;
            set.ZeroOffset = -0.25f;
            set.Span = 10f;
            set.Sensitivity = 2.5f;
            set.ChannelDescription = "Level1";
            set.SMSReportFlag = true;
            set.ChannelDescriptionIndex = "9";
            // TRANSDUCER goes out as type 1 and Metres as unit 5. The description index "9" goes
            // last, after the SMS flag 1.
            Assert.Equal(new[] { "CCA1=1,3,5,1.5,-0.25,10,2.5,\"Level1\",1,9" },
                Sent(device, () => logger.SetAnalogueChannelConfig(set, BoardProperties.BoardType.Master)));
        }

        [Fact]
        public void DigitalConfigIsReadFromCcdAndSetAsCcd()
        {
            LoggerStandIn device;
            XiLogLogger logger = StandIn.Connected("CCD1 => !CCD1=0,36,1,1,2.5,0.5,10,\"RAW_VALUES1\",1\n", out device);

            DigitalChannelArgs d = logger.GetDigitalChannelConfig(BoardProperties.BoardType.Master);
            // The 10 in the reply's unit field reads as Count, and the flags 1,1 read as external
            // power and voltage doubler both on.
            Assert.Equal(new object[] { 0, 36, true, true, 2.5f, 0.5f, DataUnitsEnum.Count, "RAW_VALUES1", true },
                new object[] { d.SensorType, d.SensorIndex, d.ExternalPower, d.VoltageDoubler, d.FCALA, d.FCALB, d.Units.DataUnitsEnum, d.ChannelDescription, d.SMSReportFlag });
            // The reply's external power wins over the new sensor's default.
            DigitalChannelProperties ch = new XiLogProperties("XiLog 1A1D").DigitalChannels[0];
            ch.Setup(d);
            Assert.True(ch.AuxPower);

            DigitalChannelArgs set = new DigitalChannelArgs();
            // As with the analogue call, an untouched args object sends nothing.
            Assert.Empty(Sent(device, () => logger.SetDigitalChannelConfig(BoardProperties.BoardType.Slave, set)));

            set.SensorType = 2;
            set.SensorIndex = 38;
            set.ExternalPower = false;
            set.VoltageDoubler = true;
            set.FCALA = 10f;
            set.FCALB = 0.1f;
            set.Units = new DataUnit(DataUnitsEnum.Count);
            set.ChannelDescription = "NaturalFlow2";
            set.SMSReportFlag = false;
            // Board type Slave gives CCD2. The flags go out as 0 and 1, and 0.1 keeps its shortest
            // text.
            Assert.Equal(new[] { "CCD2=2,38,0,1,10,0.1,10,\"NaturalFlow2\",0" },
                Sent(device, () => logger.SetDigitalChannelConfig(BoardProperties.BoardType.Slave, set)));
        }

        [Theory]
        [InlineData(BoardProperties.BoardType.Master, true, "ETA1", "DETA1")]
        [InlineData(BoardProperties.BoardType.Slave, false, "ETD2", "DETD2")]
        public void EventTriggersSetComeBackEqual(BoardProperties.BoardType board, bool analogue, string daily, string windowed)
        {
            LoggerStandIn device;
            XiLogLogger logger = StandIn.Connected("", out device);
            Triggers d = new Triggers { HighThreshold = 5.5f, LowThreshold = 1.25f };
            Triggers w = new Triggers { HighThreshold = 7f, LowThreshold = 0f };

            // The daily command is ETA or ETD and the windowed one DETA or DETD, followed by the
            // board number. Whole values print without decimals: 7 and 0.
            Assert.Equal(new[] { daily + "=5.5,1.25", windowed + "=7,0" }, Sent(device, () =>
            {
                logger.SetDailyEventTriggers(board, analogue, d);
                logger.SetWindowedEventTriggers(board, analogue, w);
            }));

            // The reply table is empty, so the test requires the device to answer each query with
            // the values just set. The results are compared as ToString texts.
            Triggers d2 = new Triggers();
            Triggers w2 = new Triggers();
            logger.GetDailyEventTriggers(board, analogue, d2);
            logger.GetWindowedEventTriggers(board, analogue, w2);
            Assert.Equal(d.ToString(), d2.ToString());
            Assert.Equal(w.ToString(), w2.ToString());
        }

        [Theory]
        [InlineData(5f, 1f, true)]
        [InlineData(1f, 5f, false)]
        [InlineData(3f, 3f, false)]
        [InlineData(0f, 5f, true)]
        [InlineData(5f, 0f, true)]
        public void TriggerThresholdsMustBeConsistent(float high, float low, bool valid)
        {
            // Valid when high is above low, or when either side is 0. Equal values (3, 3) fail, as
            // does 1 below 5.
            Assert.Equal(valid, new Triggers { HighThreshold = high, LowThreshold = low }.Validate());
        }

        [Fact]
        public void AnalogueChannelDownloadsOnlyItsChanges()
        {
            LoggerStandIn device;
            XiLogLogger logger = StandIn.Connected(Board1Replies, out device);
            XiLogProperties doc = new XiLogProperties("XiLog 1A1D");
            doc.ClearDirtyFlags();
            AnalogueChannelProperties ch = doc.AnalogueChannels[0];

            // Uploading sets every field, yet the document must stay clean, and a download right
            // after sends nothing.
            ch.Upload(logger);
            Assert.False(doc.IsDirty);
            Assert.Empty(Sent(device, () => ch.DownloadChanges(logger)));

            ch.Span = 12.5f;
            List<string> sent = Sent(device, () => ch.DownloadChanges(logger));
            Assert.Single(sent);
            Assert.StartsWith("CCA1=", sent[0]);
            // Field 5 after splitting on commas is the span, because "CCA1=1" makes up field 0.
            Assert.Equal("12.5", sent[0].Split(',')[5]);

            ch.AutoCalibrate = true;
            // The span change is not sent again, so the previous DownloadChanges cleared its dirty
            // flag. Auto calibration sends only ACAL1.
            Assert.Equal(new[] { "ACAL1" }, Sent(device, () => ch.DownloadChanges(logger)));

            sent = Sent(device, () => ch.DownloadAll(logger));
            Assert.Equal(new[] { "CCA1", "ETA1", "DETA1" }, sent.Select(c => c.Split('=')[0]));
            // Substring(5) drops "CCA1=". The sensor index (field 1) is left out of the
            // comparison, and every other field equals the uploaded value with the new span.
            Assert.Equal(new[] { "1", "5", "0", "0", "12.5", "100", "\"Level1\"", "0", "9" },
                sent[0].Substring(5).Split(',').Where((f, i) => i != 1));
        }

        [Fact]
        public void DigitalChannelDownloadsFlowTotalAndFlashFiringTable()
        {
            LoggerStandIn device;
            XiLogLogger logger = StandIn.Connected(Board1Replies, out device);
            XiLogProperties doc = new XiLogProperties("XiLog 1A1D");
            doc.ClearDirtyFlags();
            DigitalChannelProperties ch = doc.DigitalChannels[0];

            ch.Upload(logger);
            // The FT1 reply becomes FlowTotal, and changing it sends only "FT1=2000".
            Assert.Equal(1500, ch.FlowTotal);
            Assert.False(doc.IsDirty);
            Assert.Empty(Sent(device, () => ch.DownloadChanges(logger)));

            ch.FlowTotal = 2000;
            Assert.Equal(new[] { "FT1=2000" }, Sent(device, () => ch.DownloadChanges(logger)));

            ch.SetSensor("PrimeMag");
            // Changing the sensor sends the channel config and then one firing-table entry,
            // "FFT=0,128".
            Assert.Equal(new[] { "CCD1", "FFT" }, Sent(device, () => ch.DownloadChanges(logger)).Select(c => c.Split('=')[0]));
            Assert.Equal("FFT=0,128", device.Commands.Last());

            ch.SetSensor("Socam/Meinecke OD 07-24V");
            List<string> sent = Sent(device, () => ch.DownloadAll(logger));
            // DownloadAll sends the flow total first, then the config, three firing-table entries
            // numbered 0 to 2 with 512 each, then both trigger commands.
            Assert.Equal(new[] { "FT1", "CCD1", "FFT", "FFT", "FFT", "ETD1", "DETD1" }, sent.Select(c => c.Split('=')[0]));
            Assert.Equal(new[] { "FFT=0,512", "FFT=1,512", "FFT=2,512" }, sent.Skip(2).Take(3));
        }

        [Fact]
        public void LoggingFunctionAndUnitsWrittenByDownloadComeBackFromUpload()
        {
            LoggerStandIn device;
            XiLogLogger logger = StandIn.Connected(Board1Replies, out device);
            XiLogProperties doc = UploadedDocument(logger);
            AnalogueChannelProperties a = doc.AnalogueChannels[0];
            DigitalChannelProperties d = doc.DigitalChannels[0];
            // The description names the logging function. After download, a fresh upload must
            // yield Flow with litres per second and the totaliser function with Count.
            a.ChannelDescription = "Flow";
            a.Units = new DataUnit(DataUnitsEnum.LitresPerSecond);
            d.ChannelDescription = "InstantaneousAndTotaliser";
            d.Units = new DataUnit(DataUnitsEnum.Count);
            a.DownloadChanges(logger);
            d.DownloadChanges(logger);

            XiLogProperties back = UploadedDocument(logger);
            Assert.Equal(LoggingFunctionEnum.Flow, back.AnalogueChannels[0].LoggingFunction);
            Assert.Equal(DataUnitsEnum.LitresPerSecond, back.AnalogueChannels[0].Units.DataUnitsEnum);
            Assert.Equal(LoggingFunctionEnum.InstantaneousAndTotaliser, back.DigitalChannels[0].LoggingFunction);
            Assert.Equal(DataUnitsEnum.Count, back.DigitalChannels[0].Units.DataUnitsEnum);

            // Every function's download description must read back as that function, whatever
            // other names it contains (NONE shares its name with None).
            foreach (LoggingFunctionEnum f in Enum.GetValues(typeof(LoggingFunctionEnum)))
            {
                // NONE shares its description with None, so reading it back would give the other
                // value.
                if (f == LoggingFunctionEnum.NONE)
                    continue;
                foreach (ChannelProperties ch in new ChannelProperties[] { a, d })
                {
                    ch.LoggingFunction = f;
                    // Every other function, on both an analogue and a digital channel, must
                    // survive the trip through its download description.
                    Assert.Equal(f, ch.LookupDescription(ch.ChannelDownloadDescription()));
                }
            }
        }

        [Theory]
        [InlineData("")]
        [InlineData("\"Gibberish1\"")]
        public void DigitalChannelWithoutKnownDescriptionFallsBackToRawValues(string description)
        {
            LoggerStandIn device;
            // The quoted description in the CCD1 reply is swapped for an empty field or an unknown
            // name. Either one must give RAW_VALUES.
            XiLogLogger logger = StandIn.Connected(Board1Replies.Replace("\"NaturalFlow1\"", description), out device);
            XiLogProperties doc = UploadedDocument(logger);
            Assert.Equal(LoggingFunctionEnum.RAW_VALUES, doc.DigitalChannels[0].LoggingFunction);
        }

        [Fact]
        public void ChannelValidateReportsMissingFunctionAndInconsistentTriggers()
        {
            AnalogueChannelProperties ch = new XiLogProperties("XiLog 1A1D").AnalogueChannels[0];
            string msg = "";
            // A channel of a new document passes and adds no text.
            Assert.True(ch.Validate(ref msg));

            ch.LoggingFunction = LoggingFunctionEnum.Unspecified;
            Assert.False(ch.Validate(ref msg));
            // The message starts with the channel name "Analogue 1" and ends with CRLF.
            Assert.Equal("Analogue 1 No logging function is set.\r\n", msg);

            ch.LoggingFunction = LoggingFunctionEnum.Level;
            ch.Events.DailyEvents.HighThreshold = 1f;
            ch.Events.DailyEvents.LowThreshold = 5f;
            ch.Events.WindowedEvents.HighThreshold = 2f;
            ch.Events.WindowedEvents.LowThreshold = 2f;
            // Reset so the comparison sees only this call's text.
            msg = "";
            Assert.False(ch.Validate(ref msg));
            // Daily 1 below 5 and windowed 2 equal to 2 both fail. Only the first line carries the
            // channel name.
            Assert.Equal("Analogue 1 Daily events: the high threshold 1 must be above the low threshold 5.\r\n" +
                "Windowed events: the high threshold 2 must be above the low threshold 2.\r\n", msg);
        }

        [Fact]
        public void ChannelXmlRoundTripKeepsEverySavedValueAndLeavesItClean()
        {
            XiLogProperties src = new XiLogProperties("XiLog 1A1D");
            AnalogueChannelProperties a = src.AnalogueChannels[0];
            a.Enabled = true;
            a.DailyReports = true;
            a.Units = new DataUnit(DataUnitsEnum.Metres);
            a.BaseValue = 1.5f;
            a.ZeroOffset = 0.25f;
            a.Span = 7f;
            a.Sensitivity = 55f;
            ((AnalogueSensorType)a.SensorType).Copy(new AnalogueSensorType(AnalogueSensorType.AnalogueType.VOLTAGE));
            a.Events.DailyEvents.HighThreshold = 5f;
            a.Events.WindowedEvents.LowThreshold = 2f;
            DigitalChannelProperties d = src.DigitalChannels[0];
            d.Enabled = true;
            d.Units = new DataUnit(DataUnitsEnum.Count);
            d.FlowTotal = 1234;
            d.FCAL_A = 0.5f;
            d.FCAL_B = 5f;
            d.AuxPower = true;
            d.VoltageDoubler = true;
            ((DigitalSensorType)d.SensorType).Copy(new DigitalSensorType(DigitalSensorType.DigitalType.SENSOR_TYPE_2));
            d.Events.DailyEvents.LowThreshold = 3f;
            d.Events.WindowedEvents.HighThreshold = 9f;

            XiLogProperties dst = new XiLogProperties("XiLog 1A1D");
            dst.ClearDirtyFlags();
            for (int i = 0; i < 2; i++)
            {
                ChannelProperties from = (ChannelProperties)src.Channels[i];
                ChannelProperties to = (ChannelProperties)dst.Channels[i];
                XmlDocument saved = new XmlDocument();
                saved.AppendChild(saved.CreateElement("Channel"));
                from.SaveXml(saved.DocumentElement, saved);

                // Loading and saving again must give the same XML text, so every saved value is
                // read back.
                to.LoadXml(saved.DocumentElement, saved);
                XmlDocument again = new XmlDocument();
                again.AppendChild(again.CreateElement("Channel"));
                to.SaveXml(again.DocumentElement, again);
                Assert.Equal(saved.OuterXml, again.OuterXml);
            }
            // LoadXml must leave the target document clean, because its flags were cleared before
            // loading.
            Assert.False(dst.IsDirty);
        }
    }
}
