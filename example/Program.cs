using System;
using System.Collections;
using Valmebex.Logger;
using Valmebex.Logger.XiLog.HW;
using Valmebex.Logger.XiLog.HW.Properties;

namespace Valmebex.Logger.XiLog.HW.Example
{
    /// <summary>
    /// Reads a logger's settings, renames it and reads them back. Port 1 here answers with the
    /// logger stand-in of stubs/, whose reply file the settings file names ([LoggerStandIn] Port1).
    /// </summary>
    internal static class Program
    {
        private const int Port = 1;

        private static int Main()
        {
            XiLogLogger logger = new XiLogLogger(CommsType.Serial, Port);
            XiLogProperties props = new XiLogProperties();
            // Upload and download report failures through this event.
            Exception failure = null;
            props.evtFailed += delegate(Exception e) { failure = e; };

            // Upload reads the logger information before it connects again, so the link must be
            // open; DownloadChanges closes it when done.
            logger.Connect();
            props.Upload(logger, true);
            if (failure != null) return Fail(failure);

            Console.WriteLine("Type:             " + props.LoggerTypeName);
            Console.WriteLine("Name:             " + props.Name);
            Console.WriteLine("Serial number:    " + props.SerialNumber);
            Console.WriteLine("Software version: " + props.SoftwareVersionText);
            Console.WriteLine("Standby:          " + props.Standby.DisplayString());
            foreach (ChannelProperties channel in props.Channels)
            {
                ArrayList values = new ArrayList();
                channel.GetValues(values);
                Console.WriteLine();
                for (int i = 0; i + 1 < values.Count; i += 2)
                {
                    Console.WriteLine("  {0,-20} {1}", values[i], values[i + 1]);
                }
            }

            props.Name = "Renamed Site";
            props.DownloadChanges(logger);
            if (failure != null) return Fail(failure);

            logger.Connect();
            props.Upload(logger, true);
            logger.Disconnect();
            if (failure != null) return Fail(failure);
            Console.WriteLine();
            Console.WriteLine("Name after download and upload: " + props.Name);
            return 0;
        }

        private static int Fail(Exception e)
        {
            Console.WriteLine("Failed: " + e.Message);
            return 1;
        }
    }
}
