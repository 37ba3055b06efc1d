// Stand-in replacement for the maker's DalleRex.CommonData library: only the members this project calls.
namespace DalleRex.CommonData
{
	/// <summary>
	/// Values shared by the logging functions.
	/// </summary>
	public static class LoggingFunction
	{
		/// <summary>
		/// Marks a reading the logger has no value for.
		/// </summary>
		public const double NO_VALUE = -9999.99;
	}
}
