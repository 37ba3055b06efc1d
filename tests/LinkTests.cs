using System;
using Valmebex.Logger;
using Valmebex.Logger.XiLog.HW.Properties;
using Valmebex.StandIn;
using Xunit;

namespace Valmebex.Logger.XiLog.HW.Tests
{
    public class LinkTests
    {
        [Fact]
        public void ConnectReadsIdentityFromTheLogger()
        {
            LoggerStandIn device;
            XiLogLogger logger = StandIn.Connected("", out device);
            Assert.Equal("SN1234", logger.SerialNumber);
            Assert.Equal(3.9, logger.GetSoftwareVersion());
            Assert.Equal(20.0, logger.PressureRating);
        }
    }
}
