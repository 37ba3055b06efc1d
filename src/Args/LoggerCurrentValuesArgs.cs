/*
 * Parses a logger's text reply of current readings into flow, pressure, signal strength, main
 * battery and auxiliary battery values, each with its unit. ParseResponse first reads the board
 * type. GetValues then cuts the reply into six positional slots: name, flow, pressure, signal,
 * main battery and auxiliary battery. GetValue splits each slot's "LABEL=numberunit" token into a
 * description, a value and a unit. The results are kept as strings in two hashtables keyed by the
 * M_ constants, and the properties convert them when read. A missing or unparsable value gives 0
 * or an empty string, and Clear empties both tables for the next reply.
 */
using System;
using System.Collections;
using System.Globalization;

using DalleRex.CommonData;
using DalleRex.CommonLib;

using Valmebex.Logger;
using Valmebex.Logger.XiLog.HW.Properties;
using Valmebex.Logger.Text;

namespace Valmebex.Logger.XiLog.HW.Args
{
	public class LoggerCurrentValuesArgs : TextLoggerResponseEventArgs, ILoggerResponseEventArgs
	{
		private const string M_NAME = "NAME";
		private const string M_FLOW = "FLOW";
		private const string M_PRESSURE = "PRESSURE";
		private const string M_MAIN_BAT = "MAIN_BATTERY";
		private const string M_AUX_BAT = "AUX_BATTERY";
		private const string M_GSM = "GSM";

		/// <summary>
		/// The description part of the pressure slot: the logging function name when GetValue
		/// recognises the prefix, otherwise the raw text before '='.
		/// </summary>
		private string			m_strPressureDesc = "";
		/// <summary>
		/// Readings as unconverted strings, keyed by the M_ constants; ParseResponse fills this
		/// table and Clear empties it.
		/// </summary>
		private Hashtable		m_Values = new Hashtable();
		/// <summary>
		/// Lowercased units, stored under the same keys as m_Values.
		/// </summary>
		private Hashtable		m_DataUnits = new Hashtable();
		/// <summary>
		/// Stays Master until ParseResponse reads the board type, and Clear leaves it unchanged.
		/// </summary>
		private BoardProperties.BoardType
								m_Board = BoardProperties.BoardType.Master;

		public	string			Name
		{
			get
			{
				return GetValueString(M_NAME);
			}
		}

		public	double			MainBattery
		{
			get
			{
				return GetValueDouble(M_MAIN_BAT);
			}
		}

		public	string			MainBatteryDataUnit
		{
			get
			{
				return GetDataUnitString(M_MAIN_BAT);
			}
		}

		public	double			AuxBattery
		{
			get
			{
				return GetValueDouble(M_AUX_BAT);
			}
		}

		public	string			AuxBatteryDataUnit
		{
			get
			{
				return GetDataUnitString(M_AUX_BAT);
			}
		}

		public	int				SignalStrength
		{
			get
			{
				// Returns -1 only when neither key is present, that is before any reply is parsed
				// or after Clear. Once ParseResponse has run, the GSM key exists, so an empty or
				// unparsable reading gives 0 instead.
				if(m_Values["SIGNAL STRENGTH"] != null)
				{
					return GetValueInt("SIGNAL STRENGTH");
				}
				else
				{
					if(m_Values[M_GSM] != null)
					{
						return GetValueInt(M_GSM);
					}
				}
				return -1;
			}
		}

		public	string			SignalStrengthDataUnit
		{
			get
			{
				// ParseResponse stores the signal strength unit under GSM.
				return GetDataUnitString(M_GSM);
			}
		}

		public	double			Pressure
		{
			get
			{
				return GetValueDouble(M_PRESSURE);
			}
		}

		public	string			PressureDataUnit
		{
			get
			{
				return GetDataUnitString(M_PRESSURE);
			}
		}

		public string PressureDepthDescription
		{
			get
			{
				return m_strPressureDesc;
			}
		}

		public	double			Flow
		{
			get
			{
				return GetValueDouble(M_FLOW);
			}
		}

		public	string			FlowDataUnit
		{
			get
			{
				return GetDataUnitString(M_FLOW);
			}
		}

		public BoardProperties.BoardType Board
		{
			get
			{
				return m_Board;
			}
		}

		public LoggerCurrentValuesArgs() : base(null)
		{
		}
		
		public LoggerCurrentValuesArgs(TextLoggerResponseEventArgs obj) : base(obj)
		{
		}

		private string[] GetValues(string strSrc)
		{
			// The logging function name is the text before the first '=', minus its first
			// character; a prefix such as "xRDA2" gives "RDA2". Only RDA2 changes the slot layout
			// below.
			string strLoggingFunc = strSrc.Split('=')[0];

			if(strLoggingFunc.Length > 1)
			{
				strLoggingFunc = strLoggingFunc.Substring(1, strLoggingFunc.Length - 1);
			}

			string strID = "";
			int pos = -1;
			int idx;
			// The first pair of double quotes encloses the logger name, and the readings start
			// after the closing quote.
			for(idx = 0; idx < strSrc.Length; idx++)
			{
				if(strSrc[idx] == '\"')
				{
					if(pos == -1)
					{
						pos = idx + 1;
					}
					else
					{
						strID = strSrc.Substring(pos, idx - pos);
						break;
					}
				}
			}

			// With no closing quote, idx equals the length, so Math.Min keeps Substring in range
			// and the remaining text becomes empty.
			strSrc = strSrc.Substring(Math.Min(idx + 1, strSrc.Length)).Trim();
            
			strSrc = strSrc.ToUpper();
			// These replacements rewrite multi-word labels as single tokens so the later Split(' ')
			// keeps each reading in one piece. "SIGNAL STRENGTH" becomes GSM, so the "SIGNAL
			// STRENGTH" key is never stored and SignalStrength falls back to GSM.
			strSrc = strSrc.Replace("SIGNAL STRENGTH", M_GSM);
			strSrc = strSrc.Replace("AUX. ", "AUX_");
			strSrc = strSrc.Replace("MAIN ", "MAIN_");
			strSrc = strSrc.Replace("EXT. POWER", M_AUX_BAT);

			// Every single space separates a token, so repeated spaces give empty tokens that
			// count toward the lengths tested below. An empty string still gives one empty token,
			// so strvalues[0] always exists.
			string[] strvalues = strSrc.Split(' ');

			string[] ret = new string[6];
			ret[0] = strID;

			// Full replies map by position: five or more tokens fill flow, pressure, signal, main
			// and aux in order, and later tokens are ignored. RDA2 replies carry no signal
			// reading, so four tokens fill flow, pressure, main and aux, and the signal slot is
			// left empty.
			if(strvalues.Length >= 5 || (strLoggingFunc == "RDA2" && strvalues.Length >= 4))
			{
				ret[1] = strvalues[0];
				ret[2] = strvalues[1];
				ret[3] = (strLoggingFunc == "RDA2" ? "" : strvalues[2]);
				ret[4] = (strLoggingFunc == "RDA2" ? strvalues[2] : strvalues[3]);
				ret[5] = (strLoggingFunc == "RDA2" ? strvalues[3] : strvalues[4]);
					
				return ret;
			}

			bool bPressure = false;
			string strDesc;
			string strUnit;
			string strDataValue;
			// Shorter replies put a single flow or pressure reading first, and its unit decides
			// which slot it takes; kPa, MPa and PSI count as pressure.
			this.GetValue(strvalues[0], out strDesc, out strUnit, out strDataValue);
			if(strUnit != null && strUnit.Length > 0)
			{
				try
				{
					DataUnitsEnum dataunit = DataUnitsType.Parse(strUnit);
					switch (dataunit)
					{
						case DataUnitsEnum.Kilo_Pascal:
						case DataUnitsEnum.MegaPascal:
						case DataUnitsEnum.PSI:
						bPressure = true;
							break;
					}
				}
				catch
				{
					// An unrecognised unit is logged, and the token is then treated as flow.
					ApplicationLog.Instance.Error(XiLogRes.GetResourceString("srFailedGetDataUnit"));
				}
			}

			// Only non-master boards may send fewer than four tokens. One token lands in the flow
			// or pressure slot; two or three tokens fill flow then pressure, ignoring the unit
			// check and any third token. A master board sending so few tokens is an error.
			if(strvalues.Length < 4)
			{
				if(this.Board != BoardProperties.BoardType.Master)
				{
					if(strvalues.Length == 1)
					{
						if(!bPressure)
						{
							ret[1] = strvalues[0];
							ret[2] = "";
							ret[3] = "";
							ret[4] = "";
							ret[5] = "";
							return ret;
						}
						else
						{
							ret[1] = "";
							ret[2] = strvalues[0];
							ret[3] = "";
							ret[4] = "";
							ret[5] = "";
							return ret;
						}
					}
					ret[1] = strvalues[0];
					ret[2] = strvalues[1];
					ret[3] = "";
					ret[4] = "";
					ret[5] = "";
					return ret;
				}
				throw new Exception("Not enough values returned from logger");
			}
			// Exactly four tokens: the first goes to flow or pressure as chosen above, and the
			// other three go to signal, main and aux.
			if(!bPressure)
			{
				ret[1] = strvalues[0];
				ret[2] = "";
				ret[3] = strvalues[1];
				ret[4] = strvalues[2];
				ret[5] = strvalues[3];
			}
			else
			{
				ret[1] = "";
				ret[2] = strvalues[0];
				ret[3] = strvalues[1];
				ret[4] = strvalues[2];
				ret[5] = strvalues[3];
			}
			return ret;
		}

		private void GetValue(string[] values, int index, out string a_strDesc, out string a_strUnit, out string a_strDataValue)
		{
			// GetValues returns six entries, so indexes 1 to 5 delegate here. An out-of-range
			// index gives the index number as the description, with an empty value and unit.
			if(index < values.Length)
			{
				GetValue(values[index], out a_strDesc, out a_strUnit, out a_strDataValue);
				return;
			}
			a_strDesc = index.ToString();
			a_strUnit = "";
			a_strDataValue = "";
		}

		private void GetValue(string a_strValue, out string a_strDesc, out string a_strUnit, out string a_strDataValue)
		{
			a_strDataValue = "";
			a_strUnit = "";
			a_strDesc = "";

			// A token with no '=' carries no reading, so it is kept whole as the description; this
			// is how empty slots end up stored as empty strings.
			if(a_strValue.IndexOf("=") == -1)
			{
				a_strDesc = a_strValue;
				return;
			}

			a_strDataValue = "";

			string[] strArr = a_strValue.Split('=');
			LoggingFunctionEnum logfunc = LoggingFunctionType.ParseNoException(strArr[0]);
			if(logfunc != LoggingFunctionEnum.Unknown)
			{
				a_strDesc = logfunc.ToString();
			}
			else
			{
				a_strDesc = strArr[0];
			}

			try
			{
				bool bFind = false;
				// The value runs until the first character that is not a digit, '-' or '.', and
				// the rest is the unit. For "12.5L/S" the unit is "l/s" and the value "12.5"; "-3"
				// has no unit and is kept whole.
				for(int idx = 0; idx < strArr[1].Length; idx++)
				{
					if(!char.IsDigit(strArr[1][idx]) && strArr[1][idx] != '-' && strArr[1][idx] != '.')
					{
						a_strUnit = strArr[1].Substring(idx);
						a_strDataValue = strArr[1].Replace(a_strUnit, "");
						a_strUnit = a_strUnit.ToLower();
						bFind = true;
						break;
					}
				}
				if(!bFind)
				{
					a_strDataValue = strArr[1];
				}
			}
			catch
			{
			}
		}
        
		#region ILoggerEventResponse Members

		bool ILoggerResponseEventArgs.ParseResponse(LoggerResponseEventArgs objLoggerResponseEventArgs, Logger objLogger)
		{
			TextLoggerResponseEventArgs obj = objLoggerResponseEventArgs as TextLoggerResponseEventArgs;
			try
			{
				string strDesc;
				string strDataValue = "";
				string strUnit = "";

				// The board type must be set before GetValues runs, because GetValues reads it to
				// decide whether short replies are accepted.
				m_Board = BoardProperties.GetBoardType(obj.TextResponse);

				// Slots 1 to 5 are read in this fixed order into flow, pressure, signal, main
				// battery and aux battery. Only the pressure slot's description is kept.
				string[] values = GetValues(obj.TextResponse);
				m_Values[M_NAME] = values[0];
				this.GetValue(values, 1, out strDesc, out strUnit, out strDataValue);
				m_Values[M_FLOW] = strDataValue;
				m_DataUnits[M_FLOW] = strUnit;

				this.GetValue(values, 2, out strDesc, out strUnit, out strDataValue);
				m_strPressureDesc = strDesc;
				m_Values[M_PRESSURE] = strDataValue;
				m_DataUnits[M_PRESSURE] = strUnit;

				this.GetValue(values, 3, out strDesc, out strUnit, out strDataValue);
				m_Values[M_GSM] = strDataValue;
				m_DataUnits[M_GSM] = strUnit;

				this.GetValue(values, 4, out strDesc, out strUnit, out strDataValue);
				m_Values[M_MAIN_BAT] = strDataValue;
				m_DataUnits[M_MAIN_BAT] = strUnit;

				this.GetValue(values, 5, out strDesc, out strUnit, out strDataValue);
				m_Values[M_AUX_BAT] = strDataValue;
				m_DataUnits[M_AUX_BAT] = strUnit;


			}
			catch(Exception e)
			{
				// Any parse failure, including the not-enough-values exception, is rethrown with
				// the raw reply appended to its message.
				throw new Exception(e.Message + "\r\n" + obj.TextResponse);
			}
			return true;
		}

		private static string GetString(string id, Hashtable table)
		{
			try
			{
				// A missing key or a non-string entry gives an empty string rather than null, so
				// callers can test Length directly.
				if (table.Keys.Count > 0)
				{
					object objvalue = table[id];
					if(objvalue != null)
					{
						string val = objvalue as string;
						if (val != null)
						{
							return val;
						}
					}
				}
			}
			catch
			{
			}
			return "";
		}

		private string GetDataUnitString(string id)
		{
			return GetString(id, m_DataUnits);
		}

		private string GetValueString(string id)
		{
			return GetString(id, m_Values);
		}

		private double GetValueDouble(string id)
		{
			try
			{
				string str = GetValueString(id);
				if(str.Length > 0)
				{
					// Uses the invariant culture, so '.' is the decimal point whatever the machine
					// locale; empty or unparsable text gives 0.
					return double.Parse(str, CultureInfo.InvariantCulture);
				}
			}
			catch
			{
			}
			return 0;
		}

		private int GetValueInt(string id)
		{
			try
			{
				string str = GetValueString(id);
				if(str.Length > 0)
				{
					// Uses the current culture, unlike GetValueDouble. A decimal value such as
					// "12.5" fails to parse here and gives 0.
					return int.Parse(str);
				}
			}
			catch
			{
			}
			return 0;
		}

		void ILoggerResponseEventArgs.Clear()
		{
			// Board is not reset, so it keeps the type from the last reply until the next
			// ParseResponse.
			m_DataUnits.Clear();
			m_Values.Clear();
			m_strPressureDesc = "";
		}

		#endregion
	}
}
