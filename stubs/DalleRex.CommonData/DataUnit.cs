// Stand-in replacement for the maker's DalleRex.CommonData library: only the members this project calls.
namespace DalleRex.CommonData
{
	/// <summary>
	/// One unit of measure with its texts.
	/// </summary>
	public class DataUnit
	{
		private readonly DataUnitsEnum m_DataUnitsEnum;
		private readonly string m_ShortDescription;
		private readonly string m_Description;

		public DataUnit(DataUnitsEnum unit)
		{
			m_DataUnitsEnum = unit;
			switch (unit)
			{
				case DataUnitsEnum.PRESSURE_BAR:		m_ShortDescription = "bar";		m_Description = "Bar"; break;
				case DataUnitsEnum.Kilo_Pascal:			m_ShortDescription = "kPa";		m_Description = "Kilopascals"; break;
				case DataUnitsEnum.MegaPascal:			m_ShortDescription = "MPa";		m_Description = "Megapascals"; break;
				case DataUnitsEnum.PSI:					m_ShortDescription = "psi";		m_Description = "Pounds per square inch"; break;
				case DataUnitsEnum.Metres:				m_ShortDescription = "m";		m_Description = "Metres"; break;
				case DataUnitsEnum.LitresPerSecond:		m_ShortDescription = "l/s";		m_Description = "Litres per second"; break;
				case DataUnitsEnum.CubicMetresPerHour:	m_ShortDescription = "m3/h";	m_Description = "Cubic metres per hour"; break;
				case DataUnitsEnum.CubicMetres:			m_ShortDescription = "m3";		m_Description = "Cubic metres"; break;
				case DataUnitsEnum.Millimetres:			m_ShortDescription = "mm";		m_Description = "Millimetres"; break;
				case DataUnitsEnum.Count:				m_ShortDescription = "count";	m_Description = "Count"; break;
				case DataUnitsEnum.Milliamps:			m_ShortDescription = "mA";		m_Description = "Milliamps"; break;
				case DataUnitsEnum.Millivolts:			m_ShortDescription = "mV";		m_Description = "Millivolts"; break;
				case DataUnitsEnum.mVPerPPM:			m_ShortDescription = "mV/ppm";	m_Description = "Millivolts per ppm"; break;
				case DataUnitsEnum.UNITS_NONE:			m_ShortDescription = "";		m_Description = "None"; break;
				// Primary, Default and the groups have no unit text of their own.
				default:								m_ShortDescription = "";		m_Description = unit.ToString(); break;
			}
		}

		public DataUnitsEnum DataUnitsEnum
		{
			get { return m_DataUnitsEnum; }
		}

		/// <summary>
		/// The unit's number as the logger and the saved settings give it; 0 or below for a unit
		/// that is not a real one.
		/// </summary>
		public int Index
		{
			get { return (int)m_DataUnitsEnum; }
		}

		/// <summary>
		/// Unit symbol, such as "kPa" or "l/s".
		/// </summary>
		public string ShortDescription
		{
			get { return m_ShortDescription; }
		}

		public override string ToString()
		{
			return m_Description;
		}
	}
}
