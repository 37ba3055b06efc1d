// Stand-in replacement for the maker's Valmebex.Logger.Text library: the reply types of the text
// layer that this project reads, with only the members it calls.
using System;
using System.Globalization;

namespace Valmebex.Logger.Text
{
    public class TextLoggerException : Exception
    {
        public TextLoggerException(string strSiteDesc, string strMessage, string strTextResponse)
            : base(strSiteDesc + ": " + strMessage + " (" + strTextResponse + ")")
        {
        }
    }

    /// <summary>
    /// A reply whose value is its parameters joined by commas.
    /// </summary>
    public class StringResponseEventArgs : TextLoggerResponseEventArgs, ILoggerResponseEventArgs
    {
        public StringResponseEventArgs(TextLoggerResponseEventArgs obj) : base(obj) { }

        public string Value { get; private set; }

        public bool ParseResponse(LoggerResponseEventArgs obj, Logger objLogger)
        {
            Value = string.Join(",", ((TextLoggerResponseEventArgs)obj).Parameters);
            return true;
        }

        public void Clear()
        {
            Value = null;
        }
    }

    /// <summary>
    /// "!ID=description,serial number,hardware version,software version,pressure rating".
    /// </summary>
    public class LoggerInformationResponseEventArgs : TextLoggerResponseEventArgs, ILoggerResponseEventArgs
    {
        public LoggerInformationResponseEventArgs() : base(null) { Clear(); }
        public LoggerInformationResponseEventArgs(TextLoggerResponseEventArgs obj) : base(obj) { Clear(); }

        public string LoggerDescription { get; set; }
        public string SerialNumber { get; set; }
        public double HardwareVersion { get; set; }
        public double SoftwareVersion { get; private set; }
        public double PressureRating { get; set; }

        public bool ParseResponse(LoggerResponseEventArgs obj, Logger objLogger)
        {
            string[] p = ((TextLoggerResponseEventArgs)obj).Parameters;
            if (p.Length < 5) return false;
            LoggerDescription = p[0];
            SerialNumber = p[1];
            HardwareVersion = TextLogger.EnglishDoubleParse(p[2], true);
            SoftwareVersion = TextLogger.EnglishDoubleParse(p[3], true);
            PressureRating = TextLogger.EnglishDoubleParse(p[4], true);
            return true;
        }

        public void Clear()
        {
            LoggerDescription = "";
            SerialNumber = "";
            HardwareVersion = SoftwareVersion = PressureRating = 0.0;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} {1}, HW {2}, SW {3}, {4} bar", LoggerDescription, SerialNumber, HardwareVersion, SoftwareVersion, PressureRating);
        }
    }

    /// <summary>
    /// A memory read: the bytes as one hex parameter, "!RR=0A1B...".
    /// </summary>
    public class MemReadResponseEventArgs : TextLoggerResponseEventArgs, ILoggerResponseEventArgs
    {
        public MemReadResponseEventArgs(TextLoggerResponseEventArgs obj) : base(obj) { }

        public byte[] Buffer { get; private set; }

        public bool ParseResponse(LoggerResponseEventArgs obj, Logger objLogger)
        {
            string[] p = ((TextLoggerResponseEventArgs)obj).Parameters;
            string hex = p.Length > 0 ? p[0] : "";
            Buffer = new byte[hex.Length / 2];
            for (int i = 0; i < Buffer.Length; i++)
                Buffer[i] = byte.Parse(hex.Substring(2 * i, 2), NumberStyles.HexNumber);
            return true;
        }

        public void Clear()
        {
            Buffer = null;
        }
    }

    /// <summary>
    /// A message time: "!MTT=HH:mm,1" (time of day, enabled flag). The device sends a time of day
    /// only.
    /// </summary>
    public class MessageReceiveTimeResponseEventArgs : TextLoggerResponseEventArgs, ILoggerResponseEventArgs
    {
        public MessageReceiveTimeResponseEventArgs(TextLoggerResponseEventArgs obj) : base(obj) { }

        public TimeSpan ReceiveTime { get; private set; }
        public bool Enabled { get; private set; }

        public bool ParseResponse(LoggerResponseEventArgs obj, Logger objLogger)
        {
            string[] p = ((TextLoggerResponseEventArgs)obj).Parameters;
            if (p.Length < 2) return false;
            ReceiveTime = TimeSpan.ParseExact(p[0], @"hh\:mm", CultureInfo.InvariantCulture);
            Enabled = p[1] == "1";
            return true;
        }

        public void Clear()
        {
            ReceiveTime = TimeSpan.Zero;
            Enabled = false;
        }
    }
}
