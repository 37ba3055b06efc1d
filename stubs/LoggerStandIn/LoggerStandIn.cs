// Stand-in for the field data logger itself (a device, not rebuilt here). It answers the serial
// text protocol from a plain text file of lines "command => reply", answered as written; a set
// command (KEY=value) that the file does not list is stored and echoed as "!KEY=value", and a later
// query KEY answers the stored value; anything else answers "ERR:". It keeps a memory image (RAM
// pages and EE) that the memory commands read and write. It holds no logic of the library.
// The serial replacement attaches it on connecting port N: the one a program attached with
// Attach(N, file), else the file named by the setting [LoggerStandIn] PortN of ConfigFile.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Valmebex.Utilities;

namespace Valmebex.StandIn
{
    public class LoggerStandIn
    {
        private static readonly Dictionary<int, LoggerStandIn> s_Attached = new Dictionary<int, LoggerStandIn>();

        private readonly Dictionary<string, string> m_Replies = new Dictionary<string, string>();
        private readonly Dictionary<string, string> m_Stored = new Dictionary<string, string>();
        private readonly Dictionary<int, byte[]> m_Ram = new Dictionary<int, byte[]>();
        private readonly List<string> m_Commands = new List<string>();

        /// <summary>
        /// The EE memory image.
        /// </summary>
        public readonly byte[] EE = new byte[0x1000];

        public LoggerStandIn(string strReplyFile)
        {
            foreach (string strLine in File.ReadAllLines(strReplyFile))
            {
                int i = strLine.IndexOf(" => ");
                if (i > 0) m_Replies[strLine.Substring(0, i).Trim()] = strLine.Substring(i + 4).Trim();
            }
        }

        /// <summary>
        /// Puts a logger with this reply file on the port, in place of any before it.
        /// </summary>
        public static LoggerStandIn Attach(int iPort, string strReplyFile)
        {
            lock (s_Attached) return s_Attached[iPort] = new LoggerStandIn(strReplyFile);
        }

        public static LoggerStandIn ForPort(int iPort)
        {
            lock (s_Attached)
            {
                if (!s_Attached.ContainsKey(iPort))
                {
                    string strFile = new ConfigFile().GetString("LoggerStandIn", "Port" + iPort, "");
                    if (strFile.Length == 0 || !File.Exists(strFile)) return null;
                    s_Attached[iPort] = new LoggerStandIn(strFile);
                }
                return s_Attached[iPort];
            }
        }

        /// <summary>
        /// Every command received, without its "#" prefix, in order.
        /// </summary>
        public List<string> Commands { get { return m_Commands; } }

        /// <summary>
        /// How many wake-ups ("##") arrived.
        /// </summary>
        public int WakeUps { get; private set; }

        /// <summary>
        /// A RAM page of the memory image (64 KB).
        /// </summary>
        public byte[] Ram(int iPage)
        {
            if (!m_Ram.ContainsKey(iPage)) m_Ram[iPage] = new byte[0x10000];
            return m_Ram[iPage];
        }

        /// <summary>
        /// The answer to one line sent (without its CR), or null for none. "##" is the wake-up.
        /// </summary>
        public string Answer(string strLine)
        {
            if (!strLine.StartsWith("#")) return null;
            string cmd = strLine.Substring(1);
            if (cmd == "#")
            {
                WakeUps++;
                return "##";
            }
            m_Commands.Add(cmd);
            int iEquals = cmd.IndexOf('=');
            if (iEquals < 0 && m_Stored.ContainsKey(cmd)) return "!" + cmd + "=" + m_Stored[cmd];
            if (m_Replies.ContainsKey(cmd)) return m_Replies[cmd];
            string strMemory = Memory(cmd);
            if (strMemory != null) return strMemory;
            if (iEquals > 0)
            {
                m_Stored[cmd.Substring(0, iEquals)] = cmd.Substring(iEquals + 1);
                return "!" + cmd;
            }
            return "ERR:";
        }

        /// <summary>
        /// Memory commands, with an optional board digit before '=': RE=addr,len and
        /// WE=addr,len,data on EE; RR=page,addr,len and WR=page,addr,len,data on RAM. Addresses
        /// and data are hex.
        /// </summary>
        private string Memory(string cmd)
        {
            int iEquals = cmd.IndexOf('=');
            if (iEquals < 2) return null;
            string strKey = cmd.Substring(0, 2);
            string[] p = cmd.Substring(iEquals + 1).Split(',');
            bool bRam = strKey == "RR" || strKey == "WR";
            if (!bRam && strKey != "RE" && strKey != "WE") return null;
            byte[] image = bRam ? Ram(int.Parse(p[0])) : EE;
            int iFirst = bRam ? 1 : 0;
            int iAddress = int.Parse(p[iFirst], NumberStyles.HexNumber);
            int iLength = int.Parse(p[iFirst + 1]);
            string strHead = "!" + cmd.Substring(0, iEquals) + "=";
            if (strKey[0] == 'W')
            {
                for (int i = 0; i < iLength; i++)
                    image[iAddress + i] = byte.Parse(p[iFirst + 2].Substring(2 * i, 2), NumberStyles.HexNumber);
                return strHead + "OK";
            }
            StringBuilder sb = new StringBuilder(strHead);
            for (int i = 0; i < iLength; i++) sb.Append(image[iAddress + i].ToString("X2"));
            return sb.ToString();
        }
    }
}
