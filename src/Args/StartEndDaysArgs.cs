/*
 * Holds a logger's daily time window (start and end time) plus a day-of-week mask, and converts it
 * to and from the comma-separated text "HH:mm,HH:mm,mask". ParseResponse feeds a response's
 * parameters through Parse, while Clear, Reset and the constructors all fall back to Init's
 * defaults. Dirty tracking combines a local flag with the mask's own flag.
 */
using System;
using DalleRex.CommonData;
using Valmebex.Logger.Text;
using Valmebex.Logger;

namespace Valmebex.Logger.XiLog.HW.Args
{
	public class StartEndDaysArgs : TextLoggerResponseEventArgs, ILoggerResponseEventArgs
	{
		private DaysMask m_Days;
		private DateTime m_Start;
		private DateTime m_End;
		private bool	m_bDirty;

		/// <summary>
		/// Ctor.
		/// </summary>
		public StartEndDaysArgs() : base(null)
		{
			Init();
		}

		/// <summary>
		/// Ctor.
		/// </summary>
		public StartEndDaysArgs(TextLoggerResponseEventArgs obj) : base(obj)
		{
			Init();
		}

		protected void Init()
		{
			DateTime now = DateTime.Now;
			// Both times default to midnight today, and parsing keeps this date because it
			// replaces only the hour and minute.
			m_Start = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
			m_End = m_Start;
			m_bDirty = false;
			m_Days = new DaysMask();
		}

		#region Properties
		/// <summary>
		/// Reports true if either this object's flag or the mask's flag is set; setting it writes
		/// the same value to both.
		/// </summary>
		internal bool IsDirty
		{
			get
			{
				if(m_bDirty || Days.IsDirty)
				{
					return true;
				}
				return false;
			}

			set
			{
				m_bDirty = value;
				Days.IsDirty = value;
			}
		}

		public DateTime Start
		{
			get { return m_Start; }
			set
			{
				m_bDirty = true;
				m_Start = value;
			}
		}

		public DateTime End
		{
			get { return m_End; }
			set
			{
				m_bDirty = true;
				m_End = value;
			}
		}

		public DaysMask Days
		{
			get { return m_Days; }
		}

		public string EndAsString
		{
			get { return m_End.ToShortTimeString(); }
		}
		#endregion


		#region LoggerResponseEventArgs Overridable Methods
		public void Reset()
		{
			this.Clear();
		}

		public override string ToString()
		{
			// Produces the same three fields that Parse reads, e.g. 08:00 and 17:30 give
			// "08:00,17:30," followed by the mask text.
			return String.Format("{0},{1},{2}", Start.ToString("HH:mm"), End.ToString("HH:mm"), Days.Mask);
		}
		#endregion


		#region Data Handling
		public string DisplayString()
		{
			// Each short day name added below is followed by a space, so the text always ends with
			// one.
			string text = String.Format("{0},{1} ", Start.ToString("HH:mm"), End.ToString("HH:mm"));

			if(Days.Monday)
			{
				text += XiLogRes.GetResourceString("srMondayShort") + " ";
			}

			if(Days.Tuesday)
			{
				text += XiLogRes.GetResourceString("srTuesdayShort") + " ";
			}

			if(Days.Wednesday)
			{
				text += XiLogRes.GetResourceString("srWednesdayShort") + " ";
			}

			if(Days.Thursday)
			{
				text += XiLogRes.GetResourceString("srThursdayShort") + " ";
			}

			if(Days.Friday)
			{
				text += XiLogRes.GetResourceString("srFridayShort") + " ";
			}

			if(Days.Saturday)
			{
				text += XiLogRes.GetResourceString("srSaturdayShort") + " ";
			}

			if(Days.Sunday)
			{
				text += XiLogRes.GetResourceString("srSundayShort") + " ";
			}
			return text;
		}

		/// <summary>
		/// Parse the string we have returned.
		/// </summary>
		/// <param name="settings"></param>
		public void Parse(string settings)
		{
			string[] input = settings.Split( ',');
			Parse(input);
		}

		/// <summary>
		/// Parse the start time, end time and days mask from the split settings.
		/// </summary>
		/// <param name="settings"></param>
		public void Parse(string[] settings)
		{
			// With fewer than three fields nothing changes; fields past the third are ignored.
			// Fields are assigned directly, so the local dirty flag is not set here.
			if(settings.Length < 3)
			{
				return;
			}

			m_Start = Parse(settings[0], m_Start);
			m_End = Parse(settings[1], m_End);
			Days.Mask = settings[2];
		}

		protected DateTime Parse(string s, DateTime current)
		{
			string[] ary = s.Split(':');
			// Seconds and milliseconds become zero. A part with no ':' or with non-numeric digits
			// throws.
			return new DateTime(current.Year, current.Month, current.Day, int.Parse(ary[0]), int.Parse(ary[1]), 0, 0);
		}

		public void Copy(StartEndDaysArgs rhs)
		{
			// Uses the property setters, so copying marks this object dirty.
			Start = rhs.Start;
			End = rhs.End;
			Days.Mask = rhs.Days.Mask;
		}
		#endregion


		#region ILoggerResponseEventArgs Members
		public bool ParseResponse(LoggerResponseEventArgs obj, Logger objLogger)
		{
			TextLoggerResponseEventArgs textObj = obj as TextLoggerResponseEventArgs;
			// Fewer than three parameters resets everything to the defaults and reports failure.
			if(textObj.Parameters.Length < 3)
			{
				Clear();
				return false;
			}

			Parse(textObj.Parameters);
			return true;
		}

		public void Clear()
		{
			this.Init();
		}
		#endregion
	}
}
