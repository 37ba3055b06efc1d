// Stand-in replacement for the maker's Valmebex.Logger.XiLog library (the XiLog family base):
// only the members that this project calls.
using System;

namespace Valmebex.Logger.XiLog
{
    /// <summary>
    /// EE addresses of the XiLog family.
    /// </summary>
    public enum XiLogEEMemoryLocations
    {
        /// <summary>
        /// The word of packed hardware build-option flags.
        /// </summary>
        HardwareBuildOptions = 0x0040
    }

    /// <summary>
    /// Commands of the XiLog family base. Values stay below 0x10000 and clear of the text layer's.
    /// </summary>
    [Flags]
    public enum XiLogBaseCommandFlags : ulong
    {
        SiteDescriptionResponse = 0x100,
        ZeroCommand = 0x200,
        LoggerNotes = 0x400,
        CommissioningMode = 0x800,
        LoggerDateTime = 0x1000,
        MessageReceiveTime = 0x2000,
        SignalTest = 0x4000
    }
}
