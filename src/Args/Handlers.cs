using Valmebex.Logger.Text;

namespace Valmebex.Logger.XiLog.HW.Args
{
    // Handler types of XiLogLogger's response events. The logger raises them with the parsed
    // reply of the event's command.

    public delegate void AnalogueChannelArgsReceivedHandler(object sender, AnalogueChannelArgs e);

    /// <summary>
    /// Used for CCD replies (DigitalChannelArgs) and for flash-firing-table replies
    /// (FlashFiringEventArgs), hence the common base type.
    /// </summary>
    public delegate void DigitalChannelReceivedHandler(object sender, TextLoggerResponseEventArgs e);

    public delegate void AnalogueCountsResponseReceivedEventHandler(object sender, AnalogueCountsResponseEventArgs e);

    public delegate void AlarmResponseReceivedHandler(object sender, AlarmResponseEventArgs e);

    public delegate void BatteryFailVoltsResponseReceivedHandler(object sender, BatteryFailVoltsResponseEventArgs e);

    public delegate void FlowTotalResponseReceivedHandler(object sender, FlowTotalResponseEventArgs e);

    public delegate void LoggerCurrentValuesResponseReceivedHandler(object sender, LoggerCurrentValuesArgs e);

    public delegate void MessageReceiveTimeResponseReceivedHandler(object sender, MessageReceiveTimeResponseEventArgs e);
}
