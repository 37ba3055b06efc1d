// Stand-in replacement for the maker's DalleRex.CommonLib library: only the members this project calls.
using System;
using System.Diagnostics;
using System.Globalization;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// The application's log; here it writes to System.Diagnostics.Trace.
	/// </summary>
	public class ApplicationLog
	{
		private static readonly ApplicationLog s_Instance = new ApplicationLog();

		private ApplicationLog()
		{
		}

		public static ApplicationLog Instance
		{
			get { return s_Instance; }
		}

		/// <summary>
		/// Writes "yyyy-MM-dd HH:mm:ss Error: message".
		/// </summary>
		public void Error(string message)
		{
			Trace.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " Error: " + message);
		}
	}
}
