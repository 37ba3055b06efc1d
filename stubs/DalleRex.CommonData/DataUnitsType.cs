// Stand-in replacement for the maker's DalleRex.CommonData library: only the members this project calls.
using System;

namespace DalleRex.CommonData
{
	/// <summary>
	/// Reads unit text as the logger writes it.
	/// </summary>
	public static class DataUnitsType
	{
		/// <summary>
		/// The real unit whose symbol is the text, ignoring case ("kpa", "l/s", "bar").
		/// </summary>
		/// <exception cref="FormatException">No unit has that symbol.</exception>
		public static DataUnitsEnum Parse(string text)
		{
			foreach (DataUnitsEnum unit in Enum.GetValues(typeof(DataUnitsEnum)))
			{
				if (unit > DataUnitsEnum.UNITS_NONE
					&& string.Equals(new DataUnit(unit).ShortDescription, text, StringComparison.OrdinalIgnoreCase))
				{
					return unit;
				}
			}
			throw new FormatException("Unknown data unit: " + text);
		}
	}
}
