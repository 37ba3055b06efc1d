// Stand-in replacement for the maker's DalleRex.CommonData library: only the members this project calls.
// The days field is held as the logger's text: seven characters, Monday to Sunday, '1' for a day
// that is on and '0' for one that is off ("1111100" is Monday to Friday).
namespace DalleRex.CommonData
{
	/// <summary>
	/// The days of the week a schedule applies to.
	/// </summary>
	public class DaysMask
	{
		private string m_Mask = "0000000";
		private bool m_IsDirty = false;

		/// <summary>
		/// The days as the logger's text; setting it marks the mask dirty.
		/// </summary>
		public string Mask
		{
			get { return m_Mask; }
			set
			{
				m_Mask = value;
				m_IsDirty = true;
			}
		}

		public bool IsDirty
		{
			get { return m_IsDirty; }
			set { m_IsDirty = value; }
		}

		public bool Monday { get { return IsOn(0); } }
		public bool Tuesday { get { return IsOn(1); } }
		public bool Wednesday { get { return IsOn(2); } }
		public bool Thursday { get { return IsOn(3); } }
		public bool Friday { get { return IsOn(4); } }
		public bool Saturday { get { return IsOn(5); } }
		public bool Sunday { get { return IsOn(6); } }

		/// <summary>
		/// A day missing from a short mask is off.
		/// </summary>
		private bool IsOn(int day)
		{
			return day < m_Mask.Length && m_Mask[day] == '1';
		}
	}
}
