using System;

namespace Valmebex.Logger.XiLog.HW.Properties
{
	/// <summary>
	/// The logger's clock: Upload reads it, Download sets it to this computer's time.
	/// </summary>
	public class XiLogClock
	{
		private DateTime	m_LoggerTime;
		private bool		m_IsDirty;

		public XiLogClock()
		{
			Reset();
		}

		public void Reset()
		{
			m_LoggerTime = DateTime.MinValue;
			m_IsDirty = false;
		}

		public bool IsDirty
		{
			get
			{
				return m_IsDirty;
			}
			set
			{
				m_IsDirty = value;
			}
		}

		public void Upload( XiLogLogger logger )
		{
			m_LoggerTime = logger.GetLoggerDateTime();
		}

		/// <summary>
		/// Reads the logger's clock and moves it forward or back by the time-of-day difference
		/// to this computer's clock. Only the time of day is set, not the date.
		/// </summary>
		public bool Download( XiLogLogger logger )
		{
			Upload( logger );
			TimeSpan difference = DateTime.Now.TimeOfDay - m_LoggerTime.TimeOfDay;
			if( difference >= TimeSpan.Zero )
			{
				return logger.SetTimeAdvance( difference );
			}
			return logger.SetTimeRetard( difference.Negate() );
		}
	}
}
