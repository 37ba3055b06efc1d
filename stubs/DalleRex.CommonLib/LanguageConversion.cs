// Stand-in replacement for the maker's DalleRex.CommonLib library: only the members this project calls.
using System.Globalization;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// Number formats for text that goes to the logger, whatever the user's locale.
	/// </summary>
	public class LanguageConversion
	{
		/// <summary>
		/// Invariant: '.' is the decimal separator.
		/// </summary>
		public NumberFormatInfo NumberFormat
		{
			get { return NumberFormatInfo.InvariantInfo; }
		}
	}
}
