// Stand-in replacement for the maker's Valmebex.Logger.Text library: only the members this project calls.
using System;

namespace Valmebex.Logger.Text
{
    /// <summary>
    /// A reply of the text protocol: its keyword (e.g. "!FT"), flag and the args type that a
    /// reply of this kind is parsed into.
    /// </summary>
    public class TextLoggerResponse : LoggerResponse
    {
        private readonly string m_Keyword;
        private readonly Enum m_Flag;
        private readonly string m_Description;
        private readonly Type m_ArgsType;

        public TextLoggerResponse(string strKeyword, Enum eFlag, string strDescription, Type argsType)
        {
            m_Keyword = strKeyword;
            m_Flag = eFlag;
            m_Description = strDescription;
            m_ArgsType = argsType;
        }

        public Enum Flag { get { return m_Flag; } }
        public Type ArgsType { get { return m_ArgsType; } }

        public override string ToString()
        {
            return m_Keyword + " " + m_Description;
        }
    }
}
