// Stand-in replacement for the maker's Valmebex.Logger.Text library: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Text;

namespace Valmebex.Logger.Text
{
    /// <summary>
    /// One reply line, e.g. "!FT1=500" or "!HN1=\"+44123\"": the parameters are the text after the
    /// first '=', split on commas outside double quotes, with the quotes removed.
    /// </summary>
    public class TextLoggerResponseEventArgs : LoggerResponseEventArgs
    {
        private string[] m_Parameters = new string[0];
        private string m_TextResponse = "";
        private string m_SiteDesc = "";

        /// <summary>
        /// Copies the reply's common values from obj, when it is a text reply.
        /// </summary>
        public TextLoggerResponseEventArgs(LoggerResponseEventArgs obj)
        {
            TextLoggerResponseEventArgs src = obj as TextLoggerResponseEventArgs;
            if (src != null)
            {
                m_Parameters = src.m_Parameters;
                m_TextResponse = src.m_TextResponse;
                m_SiteDesc = src.m_SiteDesc;
            }
        }

        internal TextLoggerResponseEventArgs(string strTextResponse, string strSiteDesc)
        {
            m_TextResponse = strTextResponse;
            m_SiteDesc = strSiteDesc;
            int i = strTextResponse.IndexOf('=');
            if (i >= 0) m_Parameters = Split(strTextResponse.Substring(i + 1));
        }

        private static string[] Split(string strText)
        {
            List<string> parameters = new List<string>();
            StringBuilder current = new StringBuilder();
            bool bQuoted = false;
            foreach (char c in strText)
            {
                if (c == '"') bQuoted = !bQuoted;
                else if (c == ',' && !bQuoted)
                {
                    parameters.Add(current.ToString());
                    current.Length = 0;
                }
                else current.Append(c);
            }
            parameters.Add(current.ToString());
            return parameters.ToArray();
        }

        public string[] Parameters { get { return m_Parameters; } }
        public string TextResponse { get { return m_TextResponse; } }
        public string SiteDesc { get { return m_SiteDesc; } }
        public object Response { get { return m_TextResponse; } }
    }
}
