// Stand-in replacement for the maker's DalleRex.CommonData library: only the members this project calls.
using System;
using System.Text;

namespace DalleRex.CommonData
{
	/// <summary>
	/// A logging function as an item of a list shown to the user.
	/// </summary>
	public class LoggingFunctionType
	{
		private readonly LoggingFunctionEnum m_LoggingFunction;

		public LoggingFunctionType(LoggingFunctionEnum loggingFunction)
		{
			m_LoggingFunction = loggingFunction;
		}

		/// <summary>
		/// The member whose name equals the text, ignoring case; Unknown when none does.
		/// </summary>
		public static LoggingFunctionEnum ParseNoException(string text)
		{
			foreach (LoggingFunctionEnum f in Enum.GetValues(typeof(LoggingFunctionEnum)))
			{
				if (string.Equals(f.ToString(), text, StringComparison.OrdinalIgnoreCase))
				{
					return f;
				}
			}
			return LoggingFunctionEnum.Unknown;
		}

		/// <summary>
		/// Display name made from the member name: "InstantaneousAndTotaliser" gives
		/// "Instantaneous and totaliser", "FLOW_LOGGING" gives "Flow logging".
		/// </summary>
		public override string ToString()
		{
			string name = m_LoggingFunction.ToString();
			StringBuilder text = new StringBuilder();
			for (int i = 0; i < name.Length; i++)
			{
				char c = name[i];
				if (c == '_')
				{
					text.Append(' ');
					continue;
				}
				if (i > 0 && char.IsUpper(c) && char.IsLower(name[i - 1]))
				{
					text.Append(' ');
				}
				text.Append(i == 0 ? char.ToUpperInvariant(c) : char.ToLowerInvariant(c));
			}
			return text.ToString();
		}
	}
}
