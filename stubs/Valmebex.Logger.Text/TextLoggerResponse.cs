// Stand-in replacement for the maker's Valmebex.Logger.Text library: only the members this project calls.
using System;

namespace Valmebex.Logger.Text
{
    /// <summary>
    /// A reply of the text protocol: its flag and the args type that a reply of this kind is
    /// parsed into. The keyword and description are not read here.
    /// </summary>
    public class TextLoggerResponse : LoggerResponse
    {
        private readonly Enum m_Flag;
        private readonly Type m_ArgsType;

        public TextLoggerResponse(string strKeyword, Enum eFlag, string strDescription, Type argsType)
        {
            m_Flag = eFlag;
            m_ArgsType = argsType;
        }

        public Enum Flag { get { return m_Flag; } }
        public Type ArgsType { get { return m_ArgsType; } }
    }
}
