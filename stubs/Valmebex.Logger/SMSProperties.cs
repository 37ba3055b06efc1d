// Stand-in replacement for the maker's Valmebex.Logger library: only the members this project calls.
using System;
using Valmebex.Utilities;

namespace Valmebex.Logger
{
	/// <summary>
	/// The SMS settings of the program, kept in the settings file (section "SMS").
	/// </summary>
	public static class SMSProperties
	{
		/// <summary>
		/// How SMS messages are carried.
		/// </summary>
		public enum ConnectionType
		{
			NotEnabled,
			GSM,
			GPRS_Email,
		}

		/// <summary>
		/// The connection type stored by name under key "ConnectionType" (any case); NotEnabled when
		/// none is stored.
		/// </summary>
		public static ConnectionType GetCommsType()
		{
			string name = new ConfigFile().GetString("SMS", "ConnectionType", ConnectionType.NotEnabled.ToString());
			return (ConnectionType)Enum.Parse(typeof(ConnectionType), name, true);
		}
	}
}
