// Stand-in replacement for the maker's DalleRex.CommonData library: only the members this project calls.
namespace DalleRex.CommonData
{
	/// <summary>
	/// Units of measure. A positive value is a real unit and is its index, as the logger and the
	/// saved settings give it. The others are not sent to the logger: UNITS_NONE (no unit),
	/// Primary and Default (the first unit of the logging function) and the groups Pressure and
	/// Current, which stand for all units of their kind in <see cref="DataUnits.GetDataUnits(DataUnitsEnum[])"/>.
	/// </summary>
	public enum DataUnitsEnum
	{
		Current = -4,
		Pressure = -3,
		Default = -2,
		Primary = -1,
		UNITS_NONE = 0,

		PRESSURE_BAR = 1,
		Kilo_Pascal = 2,
		MegaPascal = 3,
		PSI = 4,
		Metres = 5,
		LitresPerSecond = 6,
		CubicMetresPerHour = 7,
		CubicMetres = 8,
		Millimetres = 9,
		Count = 10,
		Milliamps = 11,
		Millivolts = 12,
		mVPerPPM = 13,
	}
}
