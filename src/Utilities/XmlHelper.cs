using System;
using System.Globalization;
using System.Xml;

namespace Valmebex.Logger.XiLog.HW.Utilities
{
	/// <summary>
	/// Reads and writes settings as child elements whose inner text holds the value, in the
	/// invariant culture. A missing or unreadable item reads as false, 0, "" or DateTime.MinValue.
	/// </summary>
	public class XmlHelper
	{
		private readonly XmlDocument m_Doc;

		public XmlHelper(XmlDocument doc)
		{
			m_Doc = doc;
		}

		/// <summary>
		/// The first child element with that name, or null.
		/// </summary>
		public XmlElement GetElement(XmlElement parent, string name)
		{
			return parent[name];
		}

		public XmlElement AddElement(XmlElement parent, string name)
		{
			XmlElement element = m_Doc.CreateElement(name);
			parent.AppendChild(element);
			return element;
		}

		public string GetItemString(XmlElement e, string name)
		{
			XmlElement item = GetElement(e, name);
			return item == null ? "" : item.InnerText;
		}

		public bool GetItemBool(XmlElement e, string name)
		{
			bool value;
			bool.TryParse(GetItemString(e, name), out value);
			return value;
		}

		public int GetItemInt(XmlElement e, string name)
		{
			int value;
			int.TryParse(GetItemString(e, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
			return value;
		}

		public float GetItemFloat(XmlElement e, string name)
		{
			float value;
			float.TryParse(GetItemString(e, name), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
			return value;
		}

		public double GetItemDouble(XmlElement e, string name)
		{
			double value;
			double.TryParse(GetItemString(e, name), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
			return value;
		}

		public DateTime GetItemDateTime(XmlElement e, string name)
		{
			DateTime value;
			if (!DateTime.TryParseExact(GetItemString(e, name), "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out value))
			{
				value = DateTime.MinValue;
			}
			return value;
		}

		/// <summary>
		/// Writes the value into the child element of that name, adding it when absent.
		/// </summary>
		public void SaveItem(XmlElement e, string name, string value)
		{
			XmlElement item = GetElement(e, name) ?? AddElement(e, name);
			item.InnerText = value;
		}

		public void SaveItem(XmlElement e, string name, bool value)
		{
			SaveItem(e, name, value.ToString());
		}

		public void SaveItem(XmlElement e, string name, int value)
		{
			SaveItem(e, name, value.ToString(CultureInfo.InvariantCulture));
		}

		public void SaveItem(XmlElement e, string name, float value)
		{
			SaveItem(e, name, value.ToString("R", CultureInfo.InvariantCulture));
		}

		public void SaveItem(XmlElement e, string name, double value)
		{
			SaveItem(e, name, value.ToString("R", CultureInfo.InvariantCulture));
		}

		public void SaveItem(XmlElement e, string name, DateTime value)
		{
			SaveItem(e, name, value.ToString("o", CultureInfo.InvariantCulture));
		}
	}
}
