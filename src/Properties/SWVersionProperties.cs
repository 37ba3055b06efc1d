using System.Globalization;

namespace Valmebex.Logger.XiLog.HW.Properties
{
	/// <summary>
	/// The logger's software version; 0 means not read yet.
	/// </summary>
	public class SWVersionProperties
	{
		private double m_Version;

		public SWVersionProperties( double version )
		{
			m_Version = version;
		}

		public double Version
		{
			get
			{
				return m_Version;
			}
			set
			{
				m_Version = value;
			}
		}

		public static bool operator >( SWVersionProperties lhs, double rhs )
		{
			return lhs.m_Version > rhs;
		}

		public static bool operator <( SWVersionProperties lhs, double rhs )
		{
			return lhs.m_Version < rhs;
		}

		public static bool operator >=( SWVersionProperties lhs, double rhs )
		{
			return lhs.m_Version >= rhs;
		}

		public static bool operator <=( SWVersionProperties lhs, double rhs )
		{
			return lhs.m_Version <= rhs;
		}

		/// <summary>
		/// A culture-neutral number, as saved to XML and read back with GetItemDouble.
		/// </summary>
		public override string ToString()
		{
			return m_Version.ToString( CultureInfo.InvariantCulture );
		}
	}
}
