/*
 * Holds the settings of one analogue logger channel and moves them between the logger, XML files
 * and display lists. The calibration setters mark the channel dirty only on a real change, and
 * DownloadChanges uses those flags to decide what to send. Upload reads the logger's config
 * through Setup, while LoadXml restores saved values and then clears the dirty flags. SetSensor
 * applies a sensor's defaults, so callers that have stored values must set them afterwards.
 */
using System;
using System.Xml;
using DalleRex.CommonData;
using System.Collections;

using Valmebex.Logger.XiLog.HW.Utilities;
using Valmebex.Logger.XiLog.HW.Sensors;
using Valmebex.Logger.XiLog.HW.Args;

namespace Valmebex.Logger.XiLog.HW.Properties
{
	public class AnalogueChannelProperties: ChannelProperties
	{
		#region Private Member Variables
		private float m_BaseValue;
		private float m_ZeroOffset;
		private float m_Span;
		private float m_Sensitivity;

		private bool m_AutoCalibrate;
		#endregion Private Member Variables

		#region Constructors
		/// <summary>
		/// Starts with a placeholder sensor and no units until a sensor or config is applied.
		/// </summary>
		public AnalogueChannelProperties(XiLogProperties XiLog, BoardProperties board): base(XiLog, board, new AnalogueSensor(0), ChannelTypeEnum.Analogue)
		{
			Units = new DataUnit(DataUnitsEnum.UNITS_NONE);
		}
		#endregion Constructors

		#region Public Methods
		public override void SetDirty()
		{
			BaseSetDirty();
		}
		public override void Reset()
		{
			// Fields are zeroed directly, bypassing the setters, so this sets no dirty flags of
			// its own.
			BaseReset();

			m_BaseValue = 0;
			m_ZeroOffset = 0;
			m_Span = 0;
			m_Sensitivity = 0;
			m_AutoCalibrate = false;
		}
		#endregion Public Methods

		#region Value Properties
		public float BaseValue
		{
			get
			{
				return m_BaseValue;
			}
			set
			{
				if (m_BaseValue != value)
				{
					m_BaseValue = value;
					// All four calibration values share the CCA flag, so changing any one makes
					// DownloadChanges send them all.
					SetDirty(Flags.CCA, true);
				}
			}
		}
		public float ZeroOffset
		{
			get
			{
				return m_ZeroOffset;
			}
			set
			{
				if (m_ZeroOffset != value)
				{
					m_ZeroOffset = value;
					SetDirty(Flags.CCA, true);
				}
			}
		}
		public float Span
		{
			get
			{
				return m_Span;
			}
			set
			{
				if (m_Span != value)
				{
					m_Span = value;
					SetDirty(Flags.CCA, true);
				}
			}
		}
		public float Sensitivity
		{
			get
			{
				return m_Sensitivity;
			}
			set
			{
				if (m_Sensitivity != value)
				{
					m_Sensitivity = value;
					SetDirty(Flags.CCA, true);
				}
			}
		}

		public bool AutoCalibrate
		{
			get
			{
				return m_AutoCalibrate;
			}
			set
			{
				if (m_AutoCalibrate != value)
				{
					m_AutoCalibrate = value;
					SetDirty(Flags.AUTO_CAL, true);
				}
			}
		}
		#endregion Value Properties

		#region Functional Methods
		public override void SetSensor(string name)
		{
			// An unknown name, or one that is not an analogue sensor, leaves the channel
			// unchanged.
			AnalogueSensor sensor = AnalogueSensors.Instance.LookUp(name) as AnalogueSensor;
			if (sensor != null)
				SetSensor(sensor);
		}

		public void SetSensor(AnalogueSensor s)
		{
			if (s == null)
				return;

			Sensor.Copy(s);

			if (s != null)
			{
				// A sensor value of -1 is treated as unset and stored as 0; each setter marks CCA
				// dirty only if the value differs.
				BaseValue = (s.BaseValue == -1f) ? 0 : s.BaseValue;
				Sensitivity = (s.Sensitivity == -1f) ? 0 : s.Sensitivity;
				Span = (s.Span == -1f) ? 0 : s.Span;
				ZeroOffset = (s.ZeroOffset == -1f) ? 0 : s.ZeroOffset;

				// Applying a new sensor always cancels any pending auto-calibration.
				AutoCalibrate = false;
			}
		}


		public override LoggingFunctionType[] GetLoggingFunctions(BaseSensorType sensorType)
		{
			AnalogueSensorType aSensorType = sensorType as AnalogueSensorType;
			// Any non-analogue type gets only NO_FUNCTION.
			if (aSensorType == null)
			{
				return new LoggingFunctionType[] {new LoggingFunctionType(LoggingFunctionEnum.NO_FUNCTION)};
			}

			switch (aSensorType.SensorType)
			{
				default:
					return new LoggingFunctionType[] {new LoggingFunctionType(LoggingFunctionEnum.NO_FUNCTION)};

				case AnalogueSensorType.AnalogueType.TRANSDUCER:
					return new LoggingFunctionType[]
						{
							new LoggingFunctionType(LoggingFunctionEnum.LEVEL_LOGGING),
							new LoggingFunctionType(LoggingFunctionEnum.FLOW_LOGGING)
						};

				case AnalogueSensorType.AnalogueType.VOLTAGE:
				case AnalogueSensorType.AnalogueType.CURRENT:
				{
					// Voltage and current sensors get every logging function in Enum.GetValues
					// order, leaving out the two tank functions, NO_FUNCTION and BIT_LOGGER.
					ArrayList funcs = new ArrayList();
					Type eType = typeof(LoggingFunctionEnum);
					foreach (LoggingFunctionEnum lfe in Enum.GetValues(eType))
					{
						switch (lfe)
						{
								// Add any units specifically not wanted here
							case LoggingFunctionEnum.TANK_POSITION_LOGGING:
							case LoggingFunctionEnum.TANK_VOLUME_LOGGING:
								break;

							default:
								if (lfe  == LoggingFunctionEnum.NO_FUNCTION )
									continue;

								if (lfe  == LoggingFunctionEnum.BIT_LOGGER )
									continue;

								funcs.Add(lfe);
								break;
						}
					}

					LoggingFunctionType[] rv = new LoggingFunctionType[funcs.Count];
					for (int i = 0; i < rv.Length; i++)
					{
						rv[i] = new LoggingFunctionType((LoggingFunctionEnum) funcs[i]);
					}
					
					return rv;
				}
			}
		}

		public void GetUnitsText(AnalogueSensorType sensorType, ref string strBaseValue, ref string strSpan, ref string strSensitivity, ref string strZeroOffset)
		{
			// With a null type, every ref string keeps the caller's value.
			if (sensorType == null)
				return;

			// These defaults hold for voltage, current and other types; transducers override both
			// below. The sensitivity and zero-offset strings change only in the cases that set
			// them.
			strBaseValue  = Units.ShortDescription;
			strSpan = Units.ShortDescription;

			switch (sensorType.SensorType)
			{
				default:
					break;

				case AnalogueSensorType.AnalogueType.TRANSDUCER:
					strSpan = XiLogRes.GetResourceString("srBar");
					strSensitivity = XiLogRes.GetResourceString("srMilliVoltsAtTenVolts");
					strBaseValue = XiLogRes.GetResourceString("srMetresAbrev");
					break;

				case AnalogueSensorType.AnalogueType.VOLTAGE:
					strZeroOffset = XiLogRes.GetResourceString("srVolts");
					break;

				case AnalogueSensorType.AnalogueType.CURRENT:
					strZeroOffset = XiLogRes.GetResourceString("srMilliAmps");
					break;
			}
		}
		#endregion Functional Methods

		#region XiLog Comms Methods
		public override void Upload(XiLogLogger logger)
		{
			// A null config skips Setup, but the base upload still runs.
			AnalogueChannelArgs cfg = logger.GetAnalogueChannelConfigDetails(Board);
			if (cfg != null)
				Setup(cfg);

			BaseUpload(logger);
		}

		public void Setup(AnalogueChannelArgs cfg)
		{
			// Only NO_SENSOR disables the channel.
			Enabled = !(cfg.SensorType == AnalogueSensorType.AnalogueType.NO_SENSOR);
			LoggingFunction = LookupDescription(cfg.ChannelDescription);
			DailyReports = cfg.SMSReportFlag;
			Units = DataUnits.LookUp(cfg.UnitIndex);

			bool done = false;
			// For internal loggers the sensor is picked as the first transducer whose span equals
			// the config span; otherwise it is looked up by index below, and a failed lookup keeps
			// the current sensor.
			if (this.XiLog.IsInternal)
			{
				// Expensive and not 100% reliable
				foreach (AnalogueSensor s in AnalogueSensors.Instance)
				{
					if (((AnalogueSensorType) s.SensorType).SensorType == AnalogueSensorType.AnalogueType.TRANSDUCER && s.Span == cfg.Span)
					{
						SetSensor(s);
						done = true;
						break;
					}
				}
			}

			if (!done)
				SetSensor(AnalogueSensors.Instance.LookUp(cfg.SensorIndex) as AnalogueSensor);

			// Must follow SetSensor, which applies sensor defaults; these raw config values then
			// override them.
			BaseValue		= cfg.BaseValue;
			ZeroOffset		= cfg.ZeroOffset;
			Span			= cfg.Span;
			Sensitivity		= cfg.Sensitivity;

			// A channel read back with no function is shown as level logging.
			if (LoggingFunction == LoggingFunctionEnum.NO_FUNCTION)
				LoggingFunction = LoggingFunctionEnum.LEVEL_LOGGING;

			AnalogueSensorType aSensorType = null;
				
			if (this.XiLog.IsInternal)
				aSensorType = Sensor.SensorType as AnalogueSensorType;
			else
				aSensorType = AnalogueSensorTypes.LookUp(cfg.SensorType);
			
			Sensor.SensorType.Copy(aSensorType);
		}

		public override void DownloadChanges(XiLogLogger logger)
		{
			if (IsDirty)
			{
				// Skips the config write when the auto-calibration flag is the only dirty item,
				// since that request is sent separately below.
				if (!IsFlagDirty(Flags.AUTO_CAL) || TotalDirty != 1)
				{
					AnalogueSensor s = Sensor as AnalogueSensor;

					AnalogueChannelArgs cfg = new AnalogueChannelArgs();

					cfg.ChannelDescription = ChannelDownloadDescription();
					cfg.Units = Units;
					cfg.ChannelDescriptionIndex = ((int)LoggingFunction).ToString();
					// A channel without units is sent as pressure in bar.
					if (cfg.Units.DataUnitsEnum == DataUnitsEnum.UNITS_NONE)
						cfg.Units = new DataUnit(DataUnitsEnum.PRESSURE_BAR);

					cfg.SensorType = (Enabled) ? (AnalogueSensorType.AnalogueType)s.SensorType.Value() : AnalogueSensorType.AnalogueType.NO_SENSOR;

					// A disabled channel is sent as NO_SENSOR with no calibration, report or
					// sensor index values set.
					if (Enabled)
					{
						if(this.IsFlagDirty(Flags.CCA))
						{
							cfg.SMSReportFlag = DailyReports;
						}

						// Internal loggers always get the sensor index, even when the sensor is
						// unchanged.
						if (Sensor.IsDirty || this.XiLog.IsInternal)
						{
							cfg.SensorIndex = Sensor.Index;
						}						

						if(this.IsFlagDirty(Flags.CCA))
						{
							cfg.BaseValue = BaseValue;
						}

						if(this.IsFlagDirty(Flags.CCA))
						{
							cfg.ZeroOffset = ZeroOffset;
						}

						if(this.IsFlagDirty(Flags.CCA))
						{
							cfg.Span = Span;
						}

						if(this.IsFlagDirty(Flags.CCA))
						{
							cfg.Sensitivity = Sensitivity;
						}
					}

					logger.SetAnalogueChannelConfig(cfg, Board);
				}
			}

			BaseDownloadChanges(logger);

			// Clearing AutoCalibrate after the request goes through the setter, so the change is
			// raised as a property change.
			if (this.AutoCalibrate)
			{
				logger.SendAutoCalibration(Board);
				AutoCalibrate = false;
				PropertyChanged(true);
			}
		}

		public override void DownloadAll(XiLogLogger logger)
		{
			// Marks the channel dirty first, so DownloadChanges sends the configuration instead of
			// skipping it.
			SetDirty();
			this.DownloadChanges(logger);
			this.BaseDownloadAll(logger);
		}
		#endregion XiLog Comms Methods

		#region File Methods
		public override void LoadXml(XmlElement e, XmlDocument doc)
		{
			XmlHelper helper = new XmlHelper(doc);

			// The base load reapplies the sensor's defaults, so the saved values are applied after
			// it and override them.
			BaseLoadXml(e, doc);

			// An unknown stored type leaves the current sensor type in place.
			AnalogueSensorType aSensorType = AnalogueSensorTypes.LookUp(helper.GetItemInt(e, "SensorType"));
			if (aSensorType != null)
			{
				(SensorType as AnalogueSensorType).Copy(aSensorType);
			}

			BaseValue = helper.GetItemFloat(e, "BaseValue");
			ZeroOffset = helper.GetItemFloat(e, "ZeroOffset");
			Span = helper.GetItemFloat(e, "Span");
			Sensitivity = helper.GetItemFloat(e, "Sensitivity");
			// The setters above mark the channel dirty; clearing here makes a just-loaded channel
			// read as unchanged.
			ClearDirtyFlags();
		}

		public override void SaveXml(XmlElement e, XmlDocument doc)
		{
			BaseSaveXml(e, doc);

			XmlHelper helper = new XmlHelper(doc);

			helper.SaveItem(e, "BaseValue", BaseValue);
			helper.SaveItem(e, "ZeroOffset", ZeroOffset);
			helper.SaveItem(e, "Span", Span);
			helper.SaveItem(e, "Sensitivity", Sensitivity);
			// Saved as the numeric type value, which LoadXml reads back with GetItemInt.
			helper.SaveItem(e, "SensorType", SensorType.Value());
		}
		#endregion File Methods

		public override void GetValues(ArrayList arData)
		{
			base.GetValues(arData);
			AnalogueSensorType aSType = (AnalogueSensorType) SensorType;
			// Appends label/value string pairs after the base values; NO_SENSOR and CHLORINE
			// channels add none.
			if (aSType.SensorType != AnalogueSensorType.AnalogueType.NO_SENSOR && aSType.SensorType != AnalogueSensorType.AnalogueType.CHLORINE)
			{
				String zero = XiLogRes.GetResourceString("srGroundLevel");
				String offset = XiLogRes.GetResourceString("srACAL");
				String span = XiLogRes.GetResourceString("srMaxPressure");
				String sensitivity = XiLogRes.GetResourceString("srPCAL");

				switch (aSType.SensorType)
				{
					case AnalogueSensorType.AnalogueType.VOLTAGE:
					case AnalogueSensorType.AnalogueType.CURRENT:
						zero = XiLogRes.GetResourceString("srMinVal");
						offset = XiLogRes.GetResourceString("srMinVolts");
						span = XiLogRes.GetResourceString("srMax");
						// An empty label drops that pair, so voltage and current channels list no
						// sensitivity.
						sensitivity = "";
						break;

					case AnalogueSensorType.AnalogueType.TRANSDUCER:
						break;
				}

				if (zero.Length > 0)
				{
					arData.Add(zero);
					arData.Add(this.BaseValue.ToString());
				}

				if (offset.Length > 0)
				{
					arData.Add(offset);
					arData.Add(this.ZeroOffset.ToString());
				}

				if (span.Length > 0)
				{
					arData.Add(span);
					arData.Add(this.Span.ToString());
				}

				if (sensitivity.Length > 0)
				{
					arData.Add(sensitivity);
					arData.Add(this.Sensitivity.ToString());
				}
			}
		}
	}
}
