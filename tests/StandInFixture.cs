/*
 * Connects an XiLogLogger to a scripted LoggerStandIn on a fixed port, after pointing the settings
 * file at a fresh temp path.
 */
using System;
using System.IO;
using Valmebex.Logger;
using Valmebex.Logger.XiLog.HW;
using Valmebex.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Valmebex.Logger.XiLog.HW.Tests
{
    /// <summary>
    /// Puts a logger stand-in with the given replies on a port, with settings in a file of the test's own.
    /// </summary>
    public static class StandIn
    {
        public const int Port = 7;

        public const string Identity =
            "ID => !ID=XiLog 1A1D,SN1234,2.5,3.9,20\n" +
            "RE=0040,2 => !RE=0300\n";

        static StandIn()
        {
            // Each run gets its own settings file, named with a new GUID, so runs never share one.
            Environment.SetEnvironmentVariable("VALMEBEX_CONFIG", Path.Combine(Path.GetTempPath(), "xilog-tests-" + Guid.NewGuid() + ".ini"));
        }

        public static LoggerStandIn Attach(string replies)
        {
            // The reply script is handed over as a file path.
            string file = Path.GetTempFileName();
            File.WriteAllText(file, replies);
            return LoggerStandIn.Attach(Port, file);
        }

        public static XiLogLogger Connected(string replies, out LoggerStandIn device)
        {
            // Identity's ID and RE replies come first, ahead of the test's own.
            device = Attach(Identity + replies);
            XiLogLogger logger = new XiLogLogger(CommsType.Serial, Port);
            Assert.True(logger.Connect());
            return logger;
        }
    }
}
