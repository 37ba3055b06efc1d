/*
 * Abstract base for one board channel that keeps its settings, event triggers and sensor, and
 * tracks edits that have not been sent as dirty flags. The setters for Enabled, DailyReports,
 * Units and ChannelDescription store CCD for digital channels or CCA otherwise, and each stored
 * flag is reported through the owning XiLog's PropertyChanged. The Base methods are helpers for
 * subclasses. BaseUpload and BaseDownloadChanges exchange event triggers with the logger, and the
 * XML helpers load and save the shared settings. Upload, download and load each end by clearing
 * all dirty state.
 */
using System;
using System.Collections;
using System.Xml;
using DalleRex.CommonData;
using Valmebex.Logger.XiLog.HW.Sensors;
using Valmebex.Logger.XiLog.HW.Utilities;

namespace Valmebex.Logger.XiLog.HW.Properties
{
	public abstract class ChannelProperties
	{
		/// <summary>
		/// Values run from 0 to 4 in the listed order; BaseSetDirty sets every name here, FLAGS_END
		/// included.
		/// </summary>
		public enum Flags
		{
			FLOW_TOTAL = 0,
			AUTO_CAL,
			FLAGS_END,
			CCD, //Channel Configuration - Digital
			CCA //Channel Configuration - Analogue
		}

		public enum ChannelTypeEnum
		{
			None,
			Digital,
			Analogue,
		}

		private readonly BoardProperties m_Board;
		private readonly ChannelTypeEnum m_ChannelType;
		protected ChannelEventsProperties m_Events;

		private XiLogProperties m_XiLog;
		private LoggingFunctionEnum m_LoggingFunctionEnum;
		protected Sensor m_Sensor;
		private ReadingsTypeEnum m_ReadingsType = ReadingsTypeEnum.HighResolution;
		private bool m_Uploaded = false;
		private bool m_Enabled = false;
		private bool m_DailyReports = false;
		private DataUnit m_Units;
		/// <summary>
		/// Maps a Flags value to a bool; the presence of a key alone makes IsDirty true, whereas
		/// IsFlagDirty also needs the stored value to be true.
		/// </summary>
		private Hashtable m_DirtyFlags = new Hashtable();

		#region Abstract
		public abstract void Upload(XiLogLogger logger);
		public abstract void DownloadChanges(XiLogLogger logger);
		public abstract void DownloadAll(XiLogLogger logger);
		public abstract void LoadXml(System.Xml.XmlElement e, System.Xml.XmlDocument doc);
		public abstract void SaveXml(System.Xml.XmlElement e, System.Xml.XmlDocument doc);
		public abstract void SetSensor(string name);

		public abstract void Reset();
		public abstract void SetDirty();
		public abstract LoggingFunctionType[] GetLoggingFunctions(Valmebex.Logger.XiLog.HW.Sensors.BaseSensorType type);
		#endregion

		public ChannelProperties(XiLogProperties XiLog, BoardProperties board, Sensor s, ChannelTypeEnum type)
		{
			this.m_Sensor = s;
			this.m_ChannelType = type;
			this.m_Board = board;
			// m_XiLog must be set before Init, because Init may set ChannelDescription, and that
			// setter raises PropertyChanged through XiLog.
			this.m_XiLog = XiLog;
			Init();
		}

		/// <summary>
		/// On first construction ClearDirtyFlags runs before m_Events exists, hence its null check
		/// on Events. It also reads SensorType, which throws unless the sensor is a DigitalSensor
		/// or an AnalogueSensor.
		/// </summary>
		private void Init()
		{
			ClearDirtyFlags();
			this.m_Events = new ChannelEventsProperties(this);

			// The getter returns the logging function's name, so a name of None or an empty name
			// is replaced by Unspecified. Going through the setter stores a CCD or CCA flag after
			// the clear above.
			if (this.ChannelDescription == "None" || this.ChannelDescription == null || this.ChannelDescription == "")
			{
				this.ChannelDescription = LoggingFunctionEnum.Unspecified.ToString();
			}

			// These fields are assigned directly rather than through their setters, so they add no
			// dirty flags.
			this.m_Uploaded = false;
			m_Enabled = false;
			m_DailyReports = false;
			this.m_ReadingsType = ReadingsTypeEnum.HighResolution;

			this.m_Units = new DataUnit(DataUnitsEnum.Primary);
		}

		public XiLogProperties XiLog
		{ get { return m_XiLog; } }

		/// <summary>
		/// Channel type letter plus board number, so an analogue channel on the Slave board gives
		/// "A2"; a channel of type None gets the number alone.
		/// </summary>
		public string ID
		{
			get
			{
				string str = "";
				switch (this.ChannelType)
				{
					case ChannelTypeEnum.Analogue:
						str = str + "A";
						break;
					case ChannelTypeEnum.Digital:
						str = str + "D";
						break;
				}
				str = str + (this.BoardProps.BoardNumber).ToString();
				return str;
			}
		}

		public override string ToString()
		{
			return this.Text;
		}

		/// <summary>
		/// Same shape as ID, but with the localized type word and a space before the board number.
		/// </summary>
		public string Text
		{
			get
			{
				string str = "";
				switch (ChannelType)
				{
					case ChannelTypeEnum.Analogue:
						str = str + XiLogRes.GetResourceString("srAnalogue");
						break;
					case ChannelTypeEnum.Digital:
						str = str + XiLogRes.GetResourceString("srDigital");
						break;
				}
				str = str + " " + this.BoardProps.BoardNumber.ToString();
				return str;
			}
		}

		public LoggingFunctionEnum LoggingFunction
		{
			get { return this.m_LoggingFunctionEnum; }
			set { this.m_LoggingFunctionEnum = value; }
		}

		public ReadingsTypeEnum ReadingsType
		{
			get { return this.m_ReadingsType; }
			set { this.m_ReadingsType = value; }
		}

		public bool Enabled
		{
			get { return this.m_Enabled; }
			set
			{
				if (this.m_Enabled != value)
				{
					this.m_Enabled = value;
					if (this is DigitalChannelProperties)
					{
						SetDirty(Flags.CCD, true);
					}
					else
					{
						SetDirty(Flags.CCA, true);
					}
				}
			}
		}

		public bool DailyReports
		{
			get { return this.m_DailyReports; }
			set
			{
				if (this.m_DailyReports != value)
				{
					this.m_DailyReports = value;
					if (this is DigitalChannelProperties)
					{
						SetDirty(Flags.CCD, true);
					}
					else
					{
						SetDirty(Flags.CCA, true);
					}
				}
			}
		}

		public DataUnit Units
		{
			get { return this.m_Units; }
			// Null or unchanged units are ignored. Default resolves to the first unit listed for
			// the current logging function, or stays Default when that list is empty; either way
			// the CCD or CCA flag is set.
			set
			{
				if (value != null && this.m_Units.DataUnitsEnum != value.DataUnitsEnum)
				{
					if (value.DataUnitsEnum == DataUnitsEnum.Default)
					{
						DataUnit[] arUnits = DataUnits.GetDataUnits(this.m_LoggingFunctionEnum);
						if (arUnits.Length > 0)
						{
							this.m_Units = arUnits[0];
						}
						else
						{
							this.m_Units = value;
						}
					}
					else
					{
						this.m_Units = value;
					}
					if (this is DigitalChannelProperties)
					{
						SetDirty(Flags.CCD, true);
					}
					else
					{
						SetDirty(Flags.CCA, true);
					}
				}
			}
		}

		public Sensor Sensor
		{
			get
			{
				return m_Sensor;
			}
			// The existing sensor object is kept and overwritten through Copy, so anything holding
			// it sees the change. A channel with no sensor instance throws, and a new sensor with
			// the same Index changes nothing.
			set
			{
				if (m_Sensor == null)
					throw new Exception("No Sensor object instance created");

				if (value != null && m_Sensor.Index != value.Index)
				{
					this.m_Sensor.Copy(value);
					this.m_Sensor.IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Chooses by the sensor's runtime type; a null sensor or any other sensor class throws.
		/// </summary>
		public BaseSensorType SensorType
		{
			get
			{
				DigitalSensor d = this.Sensor as DigitalSensor;
				if (d != null)
				{
					return d.SensorType;
				}

				AnalogueSensor a = this.Sensor as AnalogueSensor;
				if (a != null)
				{
					return a.SensorType;
				}

				throw new Exception(XiLogRes.GetResourceString("srUnknownSensor"));
			}
		}

		public string SensorName
		{ get { return Sensor.Name; } }

		public string ChannelDescription
		{
			get { return this.LoggingFunction.ToString(); }
			// Parsing ignores case and throws for a name that is not a LoggingFunctionEnum member,
			// while an empty string gives Undefined. Unlike the other setters, this one marks
			// dirty even when the value is unchanged.
			set
			{
				if (value.Length > 0)
				{
					this.LoggingFunction = (LoggingFunctionEnum)Enum.Parse(typeof(LoggingFunctionEnum), value, true);
				}
				else
				{
					this.LoggingFunction = LoggingFunctionEnum.Undefined;
				}
				if (this is DigitalChannelProperties)
				{
					SetDirty(Flags.CCD, true);
				}
				else
				{
					SetDirty(Flags.CCA, true);
				}

			}
		}

		public bool Uploaded
		{ get { return this.m_Uploaded; } }

		public BoardProperties BoardProps
		{ get { return m_Board; } }

		public BoardProperties.BoardType Board
		{ get { return this.m_Board.Board; } }

		public ChannelTypeEnum ChannelType
		{ get { return this.m_ChannelType; } }

		public ChannelEventsProperties Events
		{ get { return this.m_Events; } }

		/// <summary>
		/// Counts dirty groups rather than flags: AUTO_CAL counts one, all other flags together
		/// count one, and each dirty event set counts one. With AUTO_CAL, CCA and FLOW_TOTAL stored
		/// and only the daily events dirty, the result is 1 + 1 + 1 = 3; the most it can return is
		/// 4.
		/// </summary>
		public int TotalDirty
		{
			get
			{
				int total = 0;

				bool b = m_DirtyFlags.Contains(Flags.AUTO_CAL);
				object autoCal = m_DirtyFlags[Flags.AUTO_CAL];
				// The flag is removed only to count the others and is then put back as it was.
				m_DirtyFlags.Remove(Flags.AUTO_CAL);

				total = (b) ? total + 1 : total;
				total = (m_DirtyFlags.Count > 0) ? total + 1 : total;

				if (b)
				{
					m_DirtyFlags[Flags.AUTO_CAL] = autoCal;
				}

				if (this.m_Events.DailyEvents.IsDirty)
				{
					total++;
				}
				if (this.m_Events.WindowedEvents.IsDirty)
				{
					total++;
				}
				return total;
			}
		}

		/// <summary>
		/// True when any flag key is stored, even one holding false, or when the sensor or its type
		/// is dirty.
		/// </summary>
		internal bool IsDirty
		{
			get
			{
				return m_DirtyFlags.Count > 0
					|| Sensor.IsDirty
					|| SensorType.IsDirty;
			}
		}

		protected bool IsFlagDirty(object flag)
		{
			object ret = m_DirtyFlags[flag];
			return ret == null ? false : (bool)ret;
		}

		public void ClearDirtyFlag(object flag)
		{
			m_DirtyFlags.Remove(flag);
		}

		public void ClearDirtyFlags()
		{
			m_DirtyFlags.Clear();

			if (Events != null)
			{
				Events.DailyEvents.IsDirty = false;
				Events.WindowedEvents.IsDirty = false;
			}

			if (Sensor != null)
			{
				Sensor.IsDirty = false;
			}

			if (SensorType != null)
			{
				SensorType.IsDirty = false;
			}
		}

		/// <summary>
		/// Sets all five Flags values, each through SetDirty, so PropertyChanged is raised five
		/// times.
		/// </summary>
		protected void BaseSetDirty()
		{
			Type t = typeof(Flags);
			string[] names = Enum.GetNames(t);
			Object obj;
			foreach (string name in names)
			{
				obj = Enum.Parse(t, name);
				if (obj != null)
				{
					this.SetDirty((Flags)obj, true);
				}
			}
		}

		/// <summary>
		/// Each change is passed to the owning XiLog as a non-internal change.
		/// </summary>
		protected void SetDirty(Flags flag, bool v)
		{
			m_DirtyFlags[flag] = v;
			PropertyChanged();
		}

		protected void BaseUpload(XiLogLogger logger)
		{
			// Only Digital channels count as non-analogue, so a channel of type None takes the
			// analogue path.
			bool bAnalogue = true;
			if (this.ChannelType == ChannelTypeEnum.Digital)
			{
				bAnalogue = false;
			}

			logger.GetDailyEventTriggers(Board, bAnalogue, Events.DailyEvents);
			logger.GetWindowedEventTriggers(Board, bAnalogue, Events.WindowedEvents);

			// After both trigger calls the channel is marked uploaded, and every dirty mark is
			// cleared, not only the event ones.
			this.m_Uploaded = true;

			ClearDirtyFlags();
		}
		protected void BaseDownloadChanges(XiLogLogger logger)
		{
			// A disabled channel sends nothing and keeps its dirty state, so its edits stay
			// pending.
			if (!Enabled)
			{
				return;
			}

			bool bAnalogue = true;
			if (this.ChannelType == ChannelTypeEnum.Digital)
			{
				bAnalogue = false;
			}

			if (this.Events.DailyEvents.IsDirty)
			{
				logger.SetDailyEventTriggers(Board, bAnalogue, Events.DailyEvents);
			}
			if (this.Events.WindowedEvents.IsDirty)
			{
				logger.SetWindowedEventTriggers(Board, bAnalogue, Events.WindowedEvents);
			}
			// This clears all dirty state, not only the event flags, so any other setting a
			// subclass writes must be sent before this call.
			ClearDirtyFlags();
		}
		protected void BaseDownloadAll(XiLogLogger logger)
		{
			// Forcing both event sets dirty makes BaseDownloadChanges write them both, though a
			// disabled channel still sends nothing.
			Events.DailyEvents.IsDirty = true;
			Events.WindowedEvents.IsDirty = true;

			this.BaseDownloadChanges(logger);
		}

		protected void BaseLoadXml(System.Xml.XmlElement e, System.Xml.XmlDocument doc)
		{
			XmlHelper helper = new XmlHelper(doc);

			// These setters raise dirty flags and PropertyChanged, and the final ClearDirtyFlags
			// makes the freshly loaded state count as unchanged.
			this.Enabled = helper.GetItemBool(e, "Enabled");
			this.DailyReports = helper.GetItemBool(e, "DailyReports");

			int index = helper.GetItemInt(e, "Units");
			// An index of zero or less keeps the current units.
			if (index > 0)
			{
				this.Units = DataUnits.LookUp(index);
			}
			// Resolves the sensor again from its current name through the subclass's SetSensor.
			if (this.SensorName.Length > 0)
			{
				this.SetSensor(this.SensorName);
			}

			XmlElement evts = helper.GetElement(e, "Events");
			if (evts != null)
			{
				this.Events.LoadXml(evts, doc);
			}

			ClearDirtyFlags();
		}

		protected void BaseSaveXml(System.Xml.XmlElement e, System.Xml.XmlDocument doc)
		{
			XmlHelper helper = new XmlHelper(doc);

			// Writes the same keys that BaseLoadXml reads, with Units stored by its Index.
			helper.SaveItem(e, "Enabled", this.Enabled);
			helper.SaveItem(e, "DailyReports", this.DailyReports);

			helper.SaveItem(e, "Units", this.Units.Index);

			XmlElement evts = helper.AddElement(e, "Events");
			if (evts != null)
			{
				this.Events.SaveXml(evts, doc);
			}
		}

		/// <summary>
		/// Appends label and value entries in turn. Each event list puts its label before the first
		/// line and an empty label before each later one, so three daily strings add srDailyEvents,
		/// s0, "", s1, "", s2; an empty list adds nothing.
		/// </summary>
		public virtual void GetValues(System.Collections.ArrayList arData)
		{
			arData.Add(XiLogRes.GetResourceString("srName"));
			arData.Add(Text);

			arData.Add(XiLogRes.GetResourceString("srEnabled"));
			arData.Add(Enabled.ToString());
			arData.Add(XiLogRes.GetResourceString("srDailyReports"));
			arData.Add(DailyReports.ToString());
			arData.Add(XiLogRes.GetResourceString("srUnits"));
			arData.Add(Units.ToString());

			string[] arEvents;

			arEvents = Events.DailyEvents.DisplayStrings();
			for (int i = 0; i < arEvents.Length; i++)
			{
				if (i == 0)
					arData.Add(XiLogRes.GetResourceString("srDailyEvents"));
				else arData.Add("");

				arData.Add(arEvents[i]);
			}

			arEvents = Events.WindowedEvents.DisplayStrings();
			for (int i = 0; i < arEvents.Length; i++)
			{
				if (i == 0)
					arData.Add(XiLogRes.GetResourceString("srWindowsEvents"));
				else arData.Add("");

				arData.Add(arEvents[i]);
			}

			arData.Add(XiLogRes.GetResourceString("srSensor"));
			arData.Add(this.SensorName);

			arData.Add(XiLogRes.GetResourceString("srSensorType"));
			arData.Add(this.SensorType.ToString());
		}

		public virtual DataUnit[] GetDataUnits(LoggingFunctionEnum e)
		{
			return DataUnits.GetDataUnits(e);
		}
		/// <summary>
		/// Case-insensitive substring match: "analogueflow1" becomes "ANALOGUEFLOW1", which
		/// contains "FLOW", so Flow is returned unless a value earlier in Enum.GetValues order also
		/// has its name in the text. No match gives Unspecified.
		/// </summary>
		public LoggingFunctionEnum LookupDescription(string lookup)
		{
			Type t = typeof(LoggingFunctionEnum);
			lookup = lookup.ToUpper();
			string name;
			foreach (LoggingFunctionEnum f in Enum.GetValues(t))
			{
				name = f.ToString().ToUpper();
				if (lookup.IndexOf(name) != -1)
				{
					return f;
				}
			}
			return LoggingFunctionEnum.Unspecified;
		}

		/// <summary>
		/// Appends the raw board value, so Flow on an analogue Master channel gives "AnalogueFlow1"
		/// and Flow on a digital Master channel gives "Flow1".
		/// </summary>
		public string ChannelDownloadDescription()
		{
			//Logger needs this to be in the format of "AnalogueFlow1"
			if (this.LoggingFunction == LoggingFunctionEnum.Flow && this is AnalogueChannelProperties)
			{
				return string.Format("AnalogueFlow{0}", BoardProps.Value);
			}

			return this.LoggingFunction.ToString() + BoardProps.Value;
		}

		protected void BaseReset()
		{
			this.Init();
		}

		/// <summary>
		/// Called to fire the documents PropertyChanged event
		/// </summary>
		protected void PropertyChanged()
		{
			this.PropertyChanged(false);
		}
		public void PropertyChanged(bool InternalChange)
		{
			XiLog.PropertyChanged(InternalChange);
		}

		/// <summary>
		/// Appends one line per problem to strErrorMsg; event thresholds are checked only for event
		/// sets that are dirty.
		/// </summary>
		public virtual bool Validate(ref string strErrorMsg)
		{
			if (LoggingFunction == LoggingFunctionEnum.Unspecified)
			{
				strErrorMsg += XiLogRes.GetResourceString("srNoLoggingFunctionSet");
				strErrorMsg += "\r\n";
			}

			if (Events.DailyEvents.IsDirty && !Events.DailyEvents.Validate())
			{
				strErrorMsg += string.Format(XiLogRes.GetResourceString("srDailyErrHighLow"), Events.DailyEvents.HighThreshold, Events.DailyEvents.LowThreshold);
				strErrorMsg += "\r\n";
			}

			if (Events.WindowedEvents.IsDirty && !Events.WindowedEvents.Validate())
			{
				strErrorMsg += string.Format(XiLogRes.GetResourceString("srWindowedErrHighLow"), Events.WindowedEvents.HighThreshold, Events.WindowedEvents.LowThreshold);
				strErrorMsg += "\r\n";
			}

			// The test covers the whole string, including any text the caller passed in, so a
			// non-empty incoming message also returns false and gets this channel's Text as a
			// prefix.
			if (strErrorMsg.Length > 0)
			{
				strErrorMsg = this.ToString() + " " + strErrorMsg;
				return false;
			}

			return true;
		}
	}
}
