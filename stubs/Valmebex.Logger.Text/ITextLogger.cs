// Stand-in replacement for the maker's Valmebex.Logger.Text library: only the members this project calls.
namespace Valmebex.Logger.Text
{
    public interface ITextLogger
    {
        string LoggerTransmitPrefix { get; }
        string LoggerResponsePrefix { get; }
        string LoggerResponseErrorPrefix { get; }
    }
}
