// Stand-in replacement for the maker's Valmebex.Logger.Text library: only the members this project calls.
using System;

namespace Valmebex.Logger.Text
{
    /// <summary>
    /// Commands of the text layer. Values stay below 0x10000: the logger families number their
    /// own flags from there up, and a response is found by the flag's number.
    /// </summary>
    [Flags]
    public enum TextLoggerCommandFlags : ulong
    {
        LoggerInformation = 0x1,
        LoggerBuildOptions = 0x2,
        ReadEEMemory = 0x4,
        WriteEEMemory = 0x8,
        ReadMemory = 0x10,
        WriteMemory = 0x20,
        TC = 0x40
    }
}
