// Stand-in replacement for the maker's DalleRex.CommonData library: only the members this project calls.
namespace DalleRex.CommonData
{
	/// <summary>
	/// What a channel logs. The numeric value is the device code of the function and the name is
	/// the device's channel description text.
	/// </summary>
	/// <remarks>
	/// Descriptions read from the logger are matched by the first member, in ascending value order,
	/// whose upper-cased name is contained in the description. So a name that contains another
	/// name has the lower value (NaturalFlow and FLOW_LOGGING before Flow, LEVEL_LOGGING before
	/// Level, InstantaneousAndTotaliser before Instantaneous).
	/// None (0) is the value of a channel nobody has set; NONE is a sensor's "no function" default.
	/// Both read back from the logger as None.
	/// </remarks>
	public enum LoggingFunctionEnum
	{
		None = 0,
		Unspecified = 1,
		Undefined = 2,
		Unknown = 3,
		General = 4,
		NaturalFlow = 5,
		FLOW_LOGGING = 6,
		Flow = 7,
		LEVEL_LOGGING = 8,
		Level = 9,
		InstantaneousAndTotaliser = 10,
		Instantaneous = 11,
		Energy = 12,
		RAW_VALUES = 13,
		NO_FUNCTION = 14,
		BIT_LOGGER = 15,
		TANK_POSITION_LOGGING = 16,
		TANK_VOLUME_LOGGING = 17,
		logging_function_standard_1min = 18,
		logging_function_rain_2min_rain_hr = 19,
		NONE = 20,
	}
}
