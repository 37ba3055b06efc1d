using System;
using System.Xml;
using Valmebex.Logger.XiLog.HW.Utilities;

namespace Valmebex.Logger.XiLog.HW.Properties
{
	/// <summary>
	/// A channel's daily and windowed event trigger sets, kept in the channel's "Events" element.
	/// </summary>
	public class ChannelEventsProperties
	{
		private Triggers m_DailyEvents = new Triggers();
		private Triggers m_WindowedEvents = new Triggers();

		/// <summary>
		/// Called from the owner's Init while the owner is still half-built, so the owner is not
		/// read here.
		/// </summary>
		public ChannelEventsProperties(ChannelProperties owner)
		{
		}

		public Triggers DailyEvents
		{ get { return m_DailyEvents; } }

		public Triggers WindowedEvents
		{ get { return m_WindowedEvents; } }

		/// <summary>
		/// True when either trigger set has unsent changes.
		/// </summary>
		public bool IsDirty
		{ get { return m_DailyEvents.IsDirty || m_WindowedEvents.IsDirty; } }

		/// <summary>
		/// e is the "Events" element. Missing items read as 0 (threshold not in use); both sets
		/// are left clean.
		/// </summary>
		public void LoadXml(XmlElement e, XmlDocument doc)
		{
			XmlHelper helper = new XmlHelper(doc);

			m_DailyEvents.HighThreshold = helper.GetItemFloat(e, "DailyHighThreshold");
			m_DailyEvents.LowThreshold = helper.GetItemFloat(e, "DailyLowThreshold");
			m_WindowedEvents.HighThreshold = helper.GetItemFloat(e, "WindowedHighThreshold");
			m_WindowedEvents.LowThreshold = helper.GetItemFloat(e, "WindowedLowThreshold");

			m_DailyEvents.IsDirty = false;
			m_WindowedEvents.IsDirty = false;
		}

		/// <summary>
		/// e is the "Events" element.
		/// </summary>
		public void SaveXml(XmlElement e, XmlDocument doc)
		{
			XmlHelper helper = new XmlHelper(doc);

			helper.SaveItem(e, "DailyHighThreshold", m_DailyEvents.HighThreshold);
			helper.SaveItem(e, "DailyLowThreshold", m_DailyEvents.LowThreshold);
			helper.SaveItem(e, "WindowedHighThreshold", m_WindowedEvents.HighThreshold);
			helper.SaveItem(e, "WindowedLowThreshold", m_WindowedEvents.LowThreshold);
		}
	}
}
