// Stand-in replacement for the maker's Valmebex.Logger library: only the members this project calls.
namespace Valmebex.Logger
{
    public interface ILogger
    {
        string LoggerDescription { get; }
        string LoggerFamilyName { get; }
        /// <summary>
        /// One entry per reply that the logger family sends, registered when the logger is made.
        /// </summary>
        LoggerResponse[] LoggerResponses { get; }
        string SiteDesc { get; }
        LoggerCommandBuilder CreateCommandBuilder();
    }
}
