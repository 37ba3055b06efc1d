// Stand-in replacement for the maker's DalleRex.CommonData library: only the members this project calls.
using System.Collections;

namespace DalleRex.CommonData
{
	/// <summary>
	/// The table of real units, and which of them fit a logging function.
	/// </summary>
	public static class DataUnits
	{
		private static readonly DataUnitsEnum[] s_PressureUnits =
			{ DataUnitsEnum.PRESSURE_BAR, DataUnitsEnum.Kilo_Pascal, DataUnitsEnum.MegaPascal, DataUnitsEnum.PSI };
		private static readonly DataUnitsEnum[] s_CurrentUnits = { DataUnitsEnum.Milliamps };
		private static readonly DataUnitsEnum[] s_FlowUnits = { DataUnitsEnum.LitresPerSecond, DataUnitsEnum.CubicMetresPerHour };
		private static readonly DataUnitsEnum[] s_LevelUnits = { DataUnitsEnum.Metres };
		private static readonly DataUnitsEnum[] s_VolumeUnits = { DataUnitsEnum.CubicMetres };
		private static readonly DataUnitsEnum[] s_RainUnits = { DataUnitsEnum.Millimetres };
		private static readonly DataUnitsEnum[] s_CountUnits = { DataUnitsEnum.Count };
		private static readonly DataUnitsEnum[] s_NoUnits = { };

		/// <summary>
		/// Units that fit the logging function, the usual one first; empty for a function that
		/// has none (None, Unspecified, NO_FUNCTION, ...).
		/// </summary>
		public static DataUnit[] GetDataUnits(LoggingFunctionEnum loggingFunction)
		{
			switch (loggingFunction)
			{
				case LoggingFunctionEnum.Flow:
				case LoggingFunctionEnum.NaturalFlow:
				case LoggingFunctionEnum.FLOW_LOGGING:
				case LoggingFunctionEnum.Instantaneous:
				case LoggingFunctionEnum.InstantaneousAndTotaliser:
				case LoggingFunctionEnum.logging_function_standard_1min:
					return GetDataUnits(s_FlowUnits);
				case LoggingFunctionEnum.Level:
				case LoggingFunctionEnum.LEVEL_LOGGING:
				case LoggingFunctionEnum.TANK_POSITION_LOGGING:
					return GetDataUnits(s_LevelUnits);
				case LoggingFunctionEnum.TANK_VOLUME_LOGGING:
					return GetDataUnits(s_VolumeUnits);
				case LoggingFunctionEnum.Energy:
					return GetDataUnits(s_PressureUnits);
				case LoggingFunctionEnum.logging_function_rain_2min_rain_hr:
					return GetDataUnits(s_RainUnits);
				case LoggingFunctionEnum.RAW_VALUES:
					return GetDataUnits(s_CountUnits);
				default:
					return GetDataUnits(s_NoUnits);
			}
		}

		/// <summary>
		/// The given units, in order; a group (Pressure, Current) gives all units of its kind.
		/// </summary>
		public static DataUnit[] GetDataUnits(DataUnitsEnum[] units)
		{
			ArrayList list = new ArrayList();
			foreach (DataUnitsEnum unit in units)
			{
				switch (unit)
				{
					case DataUnitsEnum.Pressure:
						foreach (DataUnitsEnum u in s_PressureUnits)
							list.Add(new DataUnit(u));
						break;
					case DataUnitsEnum.Current:
						foreach (DataUnitsEnum u in s_CurrentUnits)
							list.Add(new DataUnit(u));
						break;
					default:
						list.Add(new DataUnit(unit));
						break;
				}
			}
			return (DataUnit[])list.ToArray(typeof(DataUnit));
		}

		/// <summary>
		/// The real unit of that kind, or null if it is not a real unit.
		/// </summary>
		public static DataUnit LookUp(DataUnitsEnum unit)
		{
			return LookUp((int)unit);
		}

		/// <summary>
		/// The real unit with that index (<see cref="DataUnit.Index"/>), or null if there is none.
		/// </summary>
		public static DataUnit LookUp(int index)
		{
			if (index <= 0 || !System.Enum.IsDefined(typeof(DataUnitsEnum), index))
			{
				return null;
			}
			return new DataUnit((DataUnitsEnum)index);
		}
	}
}
