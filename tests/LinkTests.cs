using System;
using System.Globalization;
using System.Threading;
using Valmebex.Logger;
using Valmebex.Logger.Text;
using Valmebex.Logger.XiLog.HW.Args;
using Valmebex.Logger.XiLog.HW.Properties;
using Valmebex.StandIn;
using Xunit;

namespace Valmebex.Logger.XiLog.HW.Tests
{
    public class LinkTests
    {
        /// <summary>
        /// Short aliases for the board selectors passed to board-specific calls.
        /// </summary>
        const BoardProperties.BoardType Master = BoardProperties.BoardType.Master;
        const BoardProperties.BoardType Slave = BoardProperties.BoardType.Slave;

        [Fact]
        public void ConnectReadsBuildOptionsAndIdentityAndDisconnectCloses()
        {
            LoggerStandIn device = StandIn.Attach("ID => !ID=XiLogQ 2,SN77,1.5,3.1,10\nRE=0040,2 => !RE=0200\n");
            XiLogLogger logger = new XiLogLogger(CommsType.Serial, StandIn.Port);
            string notConnected = XiLogLogger.GetResourceString("srNotConnected");
            // Before Connect the serial number is not yet known, and CheckConnected throws
            // srNotConnected.
            Assert.Throws<LoggerDataNotYetRetrievedException>(() => logger.SerialNumber);
            Assert.Equal(notConnected, Assert.Throws<Exception>(() => logger.CheckConnected()).Message);

            Assert.True(logger.Connect());
            logger.CheckConnected();
            // Connect wakes the device once and sends exactly the identity query and then the
            // build-options read.
            Assert.Equal(1, device.WakeUps);
            Assert.Equal(new[] { "ID", "RE=0040,2" }, device.Commands);
            // The ID reply fields map in order to type, serial number, hardware version, software
            // version and pressure rating, so "SN77,1.5,3.1,10" gives these four values.
            Assert.Equal("SN77", logger.SerialNumber);
            Assert.Equal(1.5, logger.HardwareVersion);
            Assert.Equal(10.0, logger.PressureRating);
            Assert.Equal(3.1, logger.GetSoftwareVersion());
            // The three capability flags are read from the identity and build-options replies
            // scripted above.
            Assert.True(logger.IsWaterQualityLogger);
            Assert.False(logger.HasInternalTransducer);
            Assert.True(logger.Is8BitA2DOnly);
            Assert.Equal(LoggerType.LoggerTypeEnum.XiLogQ, logger.CurrentLoggerType.XiLogType);

            // After Disconnect, CheckConnected throws srNotConnected again.
            logger.Disconnect();
            Assert.Equal(notConnected, Assert.Throws<Exception>(() => logger.CheckConnected()).Message);
        }

        [Fact]
        public void LoggerInformationAndTypeComeFromTheIdReply()
        {
            LoggerStandIn device;
            XiLogLogger logger = StandIn.Connected("", out device);
            LoggerInformationResponseEventArgs info = logger.GetLoggerInformation();
            Assert.Equal("XiLog 1A1D", info.LoggerDescription);
            Assert.Equal("SN1234", info.SerialNumber);
            Assert.Equal(2.5, info.HardwareVersion);
            Assert.Equal(LoggerType.LoggerTypeEnum.XiLog1A1D, logger.GetLoggerType().XiLogType);
            // GetLoggerInformation and GetLoggerType each send ID again, so commands 2 and 3 are
            // both ID.
            Assert.Equal(new[] { "ID", "ID" }, device.Commands.GetRange(2, 2));
            // Off serial nothing is sent and an empty object comes back.
            Assert.Equal("", new XiLogLogger(CommsType.Email).GetLoggerInformation().LoggerDescription);
        }

        [Fact]
        public void ReadAllValuesParsesTheRdaReply()
        {
            // The text after the command name: a quoted site name, then label=value pairs whose
            // unit letters trail the number.
            const string reply = "=\"Main St\" FLOW=12.5L/S PRESSURE=3.2BAR SIGNAL STRENGTH=15CSQ MAIN BATTERY=3.6V EXT. POWER=12.1V\n";
            LoggerStandIn device;
            XiLogLogger logger = StandIn.Connected("RDA1 => !RDA1" + reply + "RDA => !RDA" + reply, out device);
            // For the master board, ReadAllValues splits each field into a number and a
            // lower-cased unit, so FLOW=12.5L/S gives 12.5 and l/s.
            LoggerCurrentValuesArgs v = logger.ReadAllValues(Master);
            Assert.Equal("Main St", v.Name);
            Assert.Equal(Master, v.Board);
            Assert.Equal(12.5, v.Flow);
            Assert.Equal("l/s", v.FlowDataUnit);
            Assert.Equal(3.2, v.Pressure);
            Assert.Equal("bar", v.PressureDataUnit);
            Assert.Equal(15, v.SignalStrength);
            Assert.Equal("csq", v.SignalStrengthDataUnit);
            Assert.Equal(3.6, v.MainBattery);
            Assert.Equal("v", v.MainBatteryDataUnit);
            // EXT. POWER fills AuxBattery.
            Assert.Equal(12.1, v.AuxBattery);
            Assert.Equal(15, logger.GetSignalStrength());
            // ReadAllValues(Master) sent RDA1, and GetSignalStrength sent plain RDA and took the
            // same SIGNAL STRENGTH field.
            Assert.Equal(new[] { "RDA1", "RDA" }, device.Commands.GetRange(2, 2));
            // The logger's decimal point reads the same under a comma locale.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try { Assert.Equal(12.5, v.Flow); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }

        // A reply with one reading: its unit tells pressure from flow.
        [Theory]
        [InlineData("RDA1", "PRESSURE=350KPA SIGNAL STRENGTH=12 MAIN BATTERY=3.6V EXT. POWER=12V", 350.0, "kpa", 0.0)]
        [InlineData("RDA1", "FLOW=7L/S SIGNAL STRENGTH=12 MAIN BATTERY=3.6V EXT. POWER=12V", 0.0, "", 7.0)]
        [InlineData("RDA2", "PRESSURE=350KPA", 350.0, "kpa", 0.0)]
        [InlineData("RDA2", "FLOW=7L/S", 0.0, "", 7.0)]
        public void ReadAllValuesPlacesASingleReadingByItsUnit(string command, string readings, double pressure, string unit, double flow)
        {
            LoggerStandIn device;
            XiLogLogger logger = StandIn.Connected(command + " => !" + command + "=\"Well\" " + readings + "\n", out device);
            // RDA1 is the read for the master board and RDA2 the read for the slave.
            LoggerCurrentValuesArgs v = logger.ReadAllValues(command == "RDA1" ? Master : Slave);
            // A flow reading leaves Pressure at 0 with an empty unit, and a pressure reading
            // leaves Flow at 0.
            Assert.Equal(pressure, v.Pressure);
            Assert.Equal(unit, v.PressureDataUnit);
            Assert.Equal(flow, v.Flow);
        }

        [Fact]
        public void CountersBatteryAndTransmitTimeGoThroughTheLogger()
        {
            LoggerStandIn device;
            XiLogLogger logger = StandIn.Connected("MBC => !MBC=812\nABC => !ABC=790\n", out device);
            // The set and the read use the same key: FT1=2000 writes the total, and a bare FT1
            // reads it back.
            Assert.True(logger.SetFlowTotal(Master, 2000));
            Assert.Equal(2000, logger.GetFlowTotal(Master));
            // Both fail voltages go in one command, BFV=3.4,3.1, main first.
            logger.SetBatteryFailVolts(3.4, 3.1);
            double main, aux;
            Assert.True(logger.GetBatteryFailVolts(out main, out aux));
            Assert.Equal(3.4, main);
            Assert.Equal(3.1, aux);
            Assert.Equal(812, logger.GetMainBatteryCounts());
            Assert.Equal(790, logger.GetAuxBatteryCounts());
            // 8:30 with enabled true is sent as MTT=08:30,1, with the flag written as 1.
            logger.SetMessageTransmitTime(new TimeSpan(8, 30, 0), true);
            TimeSpan time;
            bool enabled;
            logger.GetMessageTransmitTime(out time, out enabled);
            Assert.Equal(new TimeSpan(8, 30, 0), time);
            Assert.True(enabled);
            Assert.Equal(new[] { "FT1=2000", "FT1", "BFV=3.4,3.1", "BFV", "MBC", "ABC", "MTT=08:30,1", "MTT" }, device.Commands.GetRange(2, 8));
        }

        // Units at 3.1 or earlier read the analogue value through ACAL, without a board suffix, and calibrate only on a positive count.
        [Theory]
        [InlineData("3.9", 300, 512, true, "AVAL1", "ACAL1")]
        [InlineData("3.1", 300, 300, true, "ACAL", "ACAL")]
        [InlineData("3.1", 0, 0, false, "ACAL", "ACAL")]
        public void AnalogueValueAndAutoCalibrationFollowTheSoftwareVersion(string sw, int acal, int analogue, bool calibrated, string analogueCommand, string acalCommand)
        {
            LoggerStandIn device;
            // The ID reply carries the software version under test. Both AVAL1 and the ACAL
            // command are scripted, so either path gets an answer.
            XiLogLogger logger = StandIn.Connected("ID => !ID=XiLog 1A1D,SN1234,2.5," + sw + ",20\nAVAL1 => !AVAL1=512\n" + acalCommand + " => !" + acalCommand + "=" + acal + "\n", out device);
            // On 3.9 the value comes from AVAL1 (512); on 3.1 it is the ACAL count itself.
            Assert.Equal(analogue, logger.GetAnalogueValue(Master));
            // SendAutoCalibration is true only for a positive count, and SetAutoCalibration
            // returns the count.
            Assert.Equal(calibrated, logger.SendAutoCalibration(Master));
            Assert.Equal(acal, logger.SetAutoCalibration(Master));
            Assert.Equal(new[] { analogueCommand, acalCommand, acalCommand }, device.Commands.GetRange(2, 3));
        }

        [Fact]
        public void NumbersStandbyAndEventWindowRoundTrip()
        {
            LoggerStandIn device;
            XiLogLogger logger = StandIn.Connected("", out device);
            logger.SetHostNumber(1, "+44123456");
            Assert.Equal("+44123456", logger.GetHostNumber(1));
            logger.SetAlarmNumber(2, "0800111");
            Assert.Equal("0800111", logger.GetAlarmPhoneNumber(2));
            logger.SetAlarmStandby(45);
            Assert.Equal(45, logger.GetAlarmStandby());
            StartEndDaysArgs days = new StartEndDaysArgs();
            // Times are built by adding hours to the default Start and End, so 17.5 hours shows as
            // 17:30.
            days.Start = days.Start.AddHours(8);
            days.End = days.End.AddHours(17.5);
            days.Days.Mask = "1111100";
            logger.SetStandby(days);
            Assert.Equal("08:00,17:30,1111100", logger.GetStandby().ToString());
            days.Days.Mask = "0000011";
            // The event window has its own command, DES, so setting it leaves the SS standby as it
            // was.
            logger.SetEventWindow(days);
            Assert.Equal("08:00,17:30,0000011", logger.GetEventWindow().ToString());
            Assert.Equal("08:00,17:30,1111100", logger.GetStandby().ToString());
            // Numbers are sent in quotes, and the host or alarm index is part of the command name,
            // as in HN1 and AN2.
            Assert.Equal(new[] { "HN1=\"+44123456\"", "HN1", "AN2=\"0800111\"", "AN2", "SDAA=45", "SDAA", "SS=08:00,17:30,1111100", "SS", "DES=08:00,17:30,0000011", "DES" },
                device.Commands.GetRange(2, 10));
        }

        [Fact]
        public void TimeChangeFlashFiringTableAndBlank()
        {
            LoggerStandIn device;
            XiLogLogger logger = StandIn.Connected("FFT => !FFT=10,20,30,40,50,60,70,80\nBLANK => !BLANK=1\n", out device);
            // An advance of 5 minutes 30 seconds is sent as TC=+00:05:30, and a retard of 10
            // seconds as TC=-00:00:10.
            Assert.True(logger.SetTimeAdvance(new TimeSpan(0, 5, 30)));
            Assert.True(logger.SetTimeRetard(TimeSpan.FromSeconds(10)));
            // The table comes back as the raw reply text, and SetFlashFiringTable(3, 250) writes a
            // single entry as FFT=3,250.
            Assert.Equal("10,20,30,40,50,60,70,80", logger.GetFlashFiringTable());
            logger.SetFlashFiringTable(3, 250);
            // BlankLogger is true on a BLANK=1 reply.
            Assert.True(logger.BlankLogger());
            Assert.Equal(new[] { "TC=+00:05:30", "TC=-00:00:10", "FFT", "FFT=3,250", "BLANK" }, device.Commands.GetRange(2, 5));
        }

        [Fact]
        public void BlankReportsALoggerThatIsNotBlanked()
        {
            LoggerStandIn device;
            // A BLANK=0 reply makes BlankLogger return false.
            Assert.False(StandIn.Connected("BLANK => !BLANK=0\n", out device).BlankLogger());
        }

        [Fact]
        public void EEMemoryIsReadAndWrittenOnTheGivenBoard()
        {
            LoggerStandIn device;
            XiLogLogger logger = StandIn.Connected("", out device);
            // The addresses are sent as four hex digits, followed by the byte length.
            XiLogEEMemoryLocations word = (XiLogEEMemoryLocations)0x100, dword = (XiLogEEMemoryLocations)0x110,
                single = (XiLogEEMemoryLocations)0x120, text = (XiLogEEMemoryLocations)0x130;
            Assert.True(logger.WriteEEWord(Master, word, 0x1234));
            Assert.Equal(0x1234, logger.ReadEEWord(Slave, word));
            Assert.True(logger.WriteEEDWord(Master, dword, 0xA1B2C3D4));
            Assert.Equal(0xA1B2C3D4, logger.ReadEEDWord(BoardProperties.BoardType.Ignore, dword));
            Assert.True(logger.WriteEEByte(Master, single, 0x7F));
            Assert.Equal(0x7F, logger.ReadEEByte(Master, single));
            Assert.True(logger.WriteEEString(Master, text, 8, "Pump"));
            Assert.Equal("Pump", logger.ReadEEString(Master, text, 8));
            // Master writes go out as WE1, while reads take a suffix by board: RE2 for the slave,
            // RE1 for the master and plain RE for Ignore. Data is hex, least significant byte
            // first, so 0x1234 is sent as 3412. The string goes as its ASCII bytes padded with
            // zeros to 8 bytes.
            Assert.Equal(new[] { "WE1=0100,2,3412", "RE2=0100,2", "WE1=0110,4,D4C3B2A1", "RE=0110,4",
                "WE1=0120,1,7F", "RE1=0120,1", "WE1=0130,8,50756D7000000000", "RE1=0130,8" }, device.Commands.GetRange(2, 8));
        }

        [Fact]
        public void EventHandlersGetTheParsedReplyUntilRemoved()
        {
            LoggerStandIn device;
            XiLogLogger logger = StandIn.Connected("FT1 => !FT1=1500\nFFT => !FFT=5,6\n", out device);
            int calls = 0;
            FlowTotalResponseEventArgs flow = null;
            ManualResetEvent done = new ManualResetEvent(false);
            // counted stores the args and counts calls. last sets the wait handle, and because it
            // is attached second it runs after counted.
            FlowTotalResponseReceivedHandler counted = (s, e) => { flow = e; calls++; };
            FlowTotalResponseReceivedHandler last = (s, e) => done.Set();
            logger.FlowTotalResponseReceived += counted;
            logger.FlowTotalResponseReceived += last;
            logger.GetFlowTotal(Master);
            // The test waits on the handle rather than assuming the event has fired by the time
            // GetFlowTotal returns.
            Assert.True(done.WaitOne(5000));
            Assert.Equal(1500, flow.FlowTotal);
            // Both handlers run in one call, in order, so a still-attached first one would have counted by now.
            done.Reset();
            logger.FlowTotalResponseReceived -= counted;
            logger.GetFlowTotal(Master);
            Assert.True(done.WaitOne(5000));
            // After its removal counted no longer runs, so calls stays at 1.
            Assert.Equal(1, calls);

            TextLoggerResponseEventArgs table = null;
            ManualResetEvent fired = new ManualResetEvent(false);
            logger.FlashFireEventArgs += (s, e) => { table = e; fired.Set(); };
            logger.GetFlashFiringTable();
            Assert.True(fired.WaitOne(5000));
            // The event carries a TextLoggerResponseEventArgs that is a FlashFiringEventArgs, and
            // the two-entry reply 5,6 is padded with zeros to eight values.
            Assert.Equal(new[] { 5, 6, 0, 0, 0, 0, 0, 0 }, ((FlashFiringEventArgs)table).Values);
        }

        [Fact]
        public void SignalTestNeedsAnInitialDelayOfThirtySeconds()
        {
            LoggerStandIn device;
            XiLogLogger logger = StandIn.Connected("", out device);
            TimeSpan delay = TimeSpan.FromSeconds(30), interval = TimeSpan.FromSeconds(10), total = TimeSpan.Zero;
            int samples = 5;
            // 30 seconds is the smallest delay accepted. It sends ST=30,10,5, giving delay and
            // interval in seconds followed by the sample count.
            Assert.True(logger.SignalTest(ref delay, ref interval, ref samples, ref total));
            delay = TimeSpan.FromSeconds(29.5);
            // 29.5 seconds is refused with srMinDelay followed by 30, and nothing is sent, since
            // the log ends at the one ST.
            Exception ex = Assert.Throws<Exception>(() => logger.SignalTest(ref delay, ref interval, ref samples, ref total));
            Assert.Equal(XiLogLogger.GetResourceString("srMinDelay") + "30", ex.Message);
            Assert.Equal(new[] { "ID", "RE=0040,2", "ST=30,10,5" }, device.Commands);
        }

        [Fact]
        public void FailedSendAndErrorReplyThrowWithTheCommand()
        {
            LoggerStandIn device;
            // An ERR: reply counts as a failed send.
            XiLogLogger logger = StandIn.Connected("MBC => ERR:\n", out device);
            string failed = XiLogLogger.GetResourceString("srFailedToSend");
            Assert.Equal(failed + "MBC", Assert.Throws<Exception>(() => logger.GetMainBatteryCounts()).Message);
            logger.Disconnect();
            // After Disconnect, GetFlowTotal also fails with its command name, and FT1 never
            // reaches the device, so the log holds only ID, RE=0040,2 and MBC.
            Assert.Equal(failed + "FT1", Assert.Throws<Exception>(() => logger.GetFlowTotal(Master)).Message);
            Assert.Equal(3, device.Commands.Count);
        }
    }
}
