/*
 * Tests that logged day records are read back from a scripted logger. Each test attaches a
 * LoggerStandIn whose replies are written as "command => reply" lines, writes day records into its
 * RAM pages with Record, connects an XiLogLogger and checks the commands sent and the values
 * decoded. Unit, Record and Download build on each other, so Download yields a two-board unit with
 * four records and an initialised SerialLogDataProperties. Each test then drives GetLogDateRange,
 * GetLogDataSerial or Upload and asserts on the results, the events raised and the final port
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalleRex.CommonData;
using Valmebex.Logger;
using Valmebex.Logger.XiLog.HW.Args;
using Valmebex.Logger.XiLog.HW.Properties;
using Valmebex.StandIn;
using Xunit;

namespace Valmebex.Logger.XiLog.HW.Tests
{
    public class LoggedDataTests
    {
        static readonly DateTime Day5 = new DateTime(2024, 3, 5), Day6 = new DateTime(2024, 3, 6);

        /// <summary>A connected two-board unit at the given software version.</summary>
        static XiLogLogger Unit(string sw, string replies, out LoggerStandIn device)
        {
            // The sw argument goes into the ID reply, so the logger sees that software version;
            // the RE reply and the caller's replies follow, one per line.
            device = StandIn.Attach("ID => !ID=XiLog 2A2D,SN1,2.5," + sw + ",20\nRE=0040,2 => !RE=0000\n" + replies);
            XiLogLogger logger = new XiLogLogger(CommsType.Serial, StandIn.Port);
            Assert.True(logger.Connect());
            return logger;
        }

        /// <summary>Writes a day record: flow seed+i, pressure seed-i, the flow total, max seed+1000, min seed-1000.</summary>
        static void Record(LoggerStandIn device, int page, int address, float seed, int flowTotal)
        {
            // Layout: 96 flow floats from address, 96 pressure floats from address+384 (96×4
            // bytes), then the int total at +768, max at +772 and min at +776, 780 bytes in all.
            byte[] ram = device.Ram(page);
            for (int i = 0; i < 96; i++)
            {
                BitConverter.GetBytes(seed + i).CopyTo(ram, address + 4 * i);
                BitConverter.GetBytes(seed - i).CopyTo(ram, address + 384 + 4 * i);
            }
            BitConverter.GetBytes(flowTotal).CopyTo(ram, address + 768);
            BitConverter.GetBytes(seed + 1000).CopyTo(ram, address + 772);
            BitConverter.GetBytes(seed - 1000).CopyTo(ram, address + 776);
        }

        [Theory]
        [InlineData("!GDP=04/03/24,1,0000", "!GDP=06/03/24,1,0400", true)]
        [InlineData("!GDP", "!GDP=06/03/24,1,0400", false)]
        [InlineData("!GDP=04/03/24,1,0000", "!GDP", false)]
        public void LogDateRangeComesFromTheFirstAndLastGdp(string first, string last, bool logged)
        {
            LoggerStandIn device;
            // The logger asks GDP for the earliest and latest dates; the first reply sets the
            // start and the second the end, and a bare !GDP reply carries no date.
            XiLogLogger logger = StandIn.Connected("GDP=02/01/00 => " + first + "\nGDP=31/12/99 => " + last + "\n", out device);
            DateTime[] range = logger.GetLogDateRange();
            // Either bare reply makes the whole range null, never half a range.
            if (logged)
                Assert.Equal(new[] { new DateTime(2024, 3, 4), Day6 }, range);
            else
                Assert.Null(range);
        }

        [Theory]
        [InlineData("3.9", "2")]
        [InlineData("3.1", "")]
        public void DayIsReadFromTheAddressGdpNames(string sw, string suffix)
        {
            LoggerStandIn device;
            // At 3.9 the Slave board's commands carry the suffix 2, at 3.1 none; the 05/03 reply
            // points at page 3, address 0x1A00, while the 06/03 reply has no page or address.
            XiLogLogger logger = Unit(sw, "GDP" + suffix + "=05/03/24 => !GDP" + suffix + "=05/03/24,3,1A00\n" +
                "GDP" + suffix + "=06/03/24 => !GDP" + suffix + "=06/03/24\n", out device);
            Record(device, 3, 0x1A00, 50f, 123456);
            // Flow slot 5 and pressure slot 7 hold float.MaxValue and infinity, which must come
            // back as NO_VALUE.
            BitConverter.GetBytes(float.MaxValue).CopyTo(device.Ram(3), 0x1A00 + 4 * 5);
            BitConverter.GetBytes(float.PositiveInfinity).CopyTo(device.Ram(3), 0x1A00 + 384 + 4 * 7);
            // Clearing after connect leaves only the commands of the day read.
            device.Commands.Clear();

            DailyReportArgs day = logger.GetLogDataSerial(BoardProperties.BoardType.Slave, Day5);

            List<string> expected = new List<string> { "GDP" + suffix + "=05/03/24" };
            // The 780-byte record is read as 13 blocks of 60 bytes; for example, block 12 starts
            // at 0x1A00+720 = 0x1CD0.
            for (int k = 0; k < 13; k++)
                expected.Add(string.Format("RR{0}=3,{1:X4},60", suffix, 0x1A00 + 60 * k));
            Assert.Equal(expected, device.Commands);
            // NO_VALUE is narrowed to float first because the samples are stored as floats.
            double noValue = (float)LoggingFunction.NO_VALUE;
            Assert.Equal(Enumerable.Range(0, 96).Select(i => i == 5 ? noValue : 50.0 + i), day.Flow);
            Assert.Equal(Enumerable.Range(0, 96).Select(i => i == 7 ? noValue : 50.0 - i), day.Pressure);
            Assert.Equal(123456, day.FlowTotal);
            // Max and min are the seed 50 plus and minus 1000.
            Assert.Equal(1050f, day.Max);
            Assert.Equal(-950f, day.Min);
            Assert.Equal(Day5, day.Date);

            // A GDP reply without page and address fails, with the board name and date in the
            // message.
            Exception e = Assert.Throws<Exception>(() => logger.GetLogDataSerial(BoardProperties.BoardType.Slave, Day6));
            Assert.Equal(string.Format(XiLogLogger.GetResourceString("srFailedToGetData"), "Slave", Day6.ToString()), e.Message);
        }

        /// <summary>
        /// Replies for a unit whose own date is 6 March, logging 4 to 6 March: GDP1 and GDP2 give
        /// the page-1 addresses of the Master and Slave records for each day, and FT1 and FT2 give
        /// the totals used for the logger's own date. The remaining lines answer the CCD, CCA, ETD,
        /// ETA, DETD and DETA queries for both boards.
        /// </summary>
        const string Days =
            "DT => !DT=06/03/24,12:00:00\n" +
            "GDP=02/01/00 => !GDP=04/03/24,1,0000\nGDP=31/12/99 => !GDP=06/03/24,1,0000\n" +
            "GDP1=05/03/24 => !GDP1=05/03/24,1,0000\nGDP2=05/03/24 => !GDP2=05/03/24,1,0400\n" +
            "GDP1=06/03/24 => !GDP1=06/03/24,1,0800\nGDP2=06/03/24 => !GDP2=06/03/24,1,0C00\n" +
            "FT1 => !FT1=1500\nFT2 => !FT2=2500\n" +
            "CCD1 => !CCD1=1,0,0,0,1,0,1,\"Flow\",0\nCCD2 => !CCD2=1,0,0,0,1,0,1,\"Flow\",0\n" +
            "CCA1 => !CCA1=1,0,1,0,0,20,0,\"Level\",0,0\nCCA2 => !CCA2=1,0,1,0,0,20,0,\"Level\",0,0\n" +
            "ETD1 => !ETD1=0,0\nETD2 => !ETD2=0,0\nETA1 => !ETA1=0,0\nETA2 => !ETA2=0,0\n" +
            "DETD1 => !DETD1=0,0\nDETD2 => !DETD2=0,0\nDETA1 => !DETA1=0,0\nDETA2 => !DETA2=0,0\n";

        /// <summary>A two-board unit with day records on 5 and 6 March (logger date 6 March), Init done.</summary>
        static SerialLogDataProperties Download(out XiLogLogger logger, out LoggerStandIn device, out ChannelProperties[] channels)
        {
            logger = Unit("3.9", Days, out device);
            // Seeds and totals follow the addresses in Days: 10/11 and 30/21 for the Master on the
            // 5th and 6th, 20/12 and 40/22 for the Slave.
            Record(device, 1, 0x0000, 10f, 11);
            Record(device, 1, 0x0400, 20f, 12);
            Record(device, 1, 0x0800, 30f, 21);
            Record(device, 1, 0x0C00, 40f, 22);
            channels = (ChannelProperties[])new XiLogProperties("XiLog 2A2D").Channels.ToArray(typeof(ChannelProperties));
            SerialLogDataProperties data = new SerialLogDataProperties();
            // Init reads the GDP date range, which the Upload test checks as Start and End.
            data.Init(logger);
            return data;
        }

        [Fact]
        public void UploadReadsOneDayPerBoardAndDate()
        {
            XiLogLogger logger;
            LoggerStandIn device;
            ChannelProperties[] channels;
            SerialLogDataProperties data = Download(out logger, out device, out channels);
            Assert.Equal(new DateTime(2024, 3, 4), data.Start);
            Assert.Equal(Day6, data.End);
            List<string> steps = new List<string>();
            int completed = 0;
            Exception failed = null;
            // Step and date events go into one list so that their relative order is checked.
            data.evtUploadStep += delegate(string m) { steps.Add(m); };
            data.evtUploadDate += delegate(string m, DateTime dt) { steps.Add(m + dt.ToString("dd")); };
            data.evtUploadComplete += delegate { completed++; };
            data.evtFailed += delegate(Exception e) { failed = e; };

            int total = 0;
            data.Upload(new[] { Day5, Day6 }, channels, ref total, false);

            Assert.Null(failed);
            // Total counts one per board and date plus three for the connecting, connected and
            // finishing steps: 2×2+3 = 7, matching the seven steps below.
            Assert.Equal(2 * 2 + 3, total);
            // Dates are walked per board: both dates for one board, then both for the other.
            Assert.Equal(new[] { "srConnecting", "srConnected", "srGettingDataFor05", "srGettingDataFor06",
                "srGettingDataFor05", "srGettingDataFor06", "srFinishing" }, steps);
            Assert.Equal(1, completed);
            // Upload disconnects when it is done.
            Assert.False(logger.SerialPort.IsConnected);
            // Days before the logger's date keep the record's total; its own date takes FT.
            var read = data.Cast<DailyReportArgs>().Select(d => d.Board.Board + " " + d.Date.Day + " " + d.FlowTotal + " " + d.Flow[0]).OrderBy(x => x);
            // Ordering the strings makes the check independent of read order; Flow[0] equals each
            // record's seed.
            Assert.Equal(new[] { "Master 5 11 10", "Master 6 1500 30", "Slave 5 12 20", "Slave 6 2500 40" }, read);
        }

        [Fact]
        public void CancelStopsTheUploadAndCompletesOnce()
        {
            XiLogLogger logger;
            LoggerStandIn device;
            ChannelProperties[] channels;
            SerialLogDataProperties data = Download(out logger, out device, out channels);
            int dates = 0, completed = 0;
            // Cancel is set inside the first date event, so the next date is never read.
            data.evtUploadDate += delegate { dates++; data.Cancel = true; };
            data.evtUploadComplete += delegate { completed++; };

            int total = 0;
            data.Upload(new[] { Day5, Day6 }, channels, ref total, false);

            Assert.Equal(1, dates);
            Assert.Single(data.Cast<DailyReportArgs>());
            // Completion is still raised exactly once, and the port is closed, after a cancel.
            Assert.Equal(1, completed);
            Assert.False(logger.SerialPort.IsConnected);
        }

        [Fact]
        public void InitWithoutLoggedDatesThrowsTheDateRangeText()
        {
            LoggerStandIn device;
            // The first GDP reply has no date, so Init finds no range.
            XiLogLogger logger = StandIn.Connected("GDP=02/01/00 => !GDP\n", out device);
            Exception e = Assert.Throws<Exception>(() => new SerialLogDataProperties().Init(logger));
            Assert.Equal(XiLogLogger.GetResourceString("srErrLogDateRange"), e.Message);
        }
    }
}
