// Stand-in replacement for the maker's Valmebex.Logger library: only the members this project calls.
namespace Valmebex.Logger
{
    public abstract class LoggerCommandBuilder
    {
        private readonly Logger m_Logger;

        protected LoggerCommandBuilder(Logger objLogger)
        {
            m_Logger = objLogger;
        }

        /// <summary>
        /// The logger whose commands this builds.
        /// </summary>
        protected Logger Logger { get { return m_Logger; } }
    }
}
