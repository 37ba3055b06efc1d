using System;
using System.Collections;
using System.Xml;
using System.Windows.Forms;
using Valmebex.Logger;
using Valmebex.Logger.Text;
using Valmebex.Logger.XiLog.HW.Sensors;
using DalleRex.CommonData;
using Valmebex.Logger.XiLog.HW.Utilities;
using Valmebex.Logger.XiLog.HW.Args;

namespace Valmebex.Logger.XiLog.HW.Properties
{
	public class DigitalChannelProperties:ChannelProperties
	{
		private float m_FCAL_A = 0;
		private float m_FCAL_B = 0;

        public DigitalChannelProperties(XiLogProperties XiLog, BoardProperties board)
			:base(XiLog, board, new DigitalSensor(DigitalSensors.GeneralContactClosure), ChannelProperties.ChannelTypeEnum.Digital)
		{
		}
		
		#region Props
		public int FlowTotal
		{
			get
			{
				return BoardProps.FlowTotal;
			}
			set
			{
				BoardProps.FlowTotal = value;
				SetDirty(Flags.FLOW_TOTAL, true);
			}
		}
		public float FCAL_A
		{
			get
			{
				return m_FCAL_A;
			}
			set
			{
				m_FCAL_A = value;
				SetDirty(Flags.CCD, true);
			}
		}
		public float FCAL_B
		{
			get
			{
				return m_FCAL_B;
			}
			set
			{
				m_FCAL_B = value;
				SetDirty(Flags.CCD, true);
			}
		}

		public bool AuxPower
		{
			get
			{
				return ((DigitalSensor)Sensor).AuxPower;
			}
			set
			{
				((DigitalSensor)Sensor).AuxPower = value;
				SetDirty(Flags.CCD, true);
			}
		}

		public bool VoltageDoubler
		{
			get
			{
				return ((DigitalSensor)Sensor).VoltageDoubler;
			}
			set
			{
				((DigitalSensor)Sensor).VoltageDoubler = value;
				SetDirty(Flags.CCD, true);
			}
		}

		public bool IsFCAL_A_Available
		{ get {return true;} }

		public bool IsFCAL_B_Available
		{ get { return ((DigitalSensor)Sensor).IsCombinationMeter; } }

		#endregion

		public void GetFlowTotal(XiLogLogger logger)
		{

			BoardProps.GetFlowTotal(logger);
		}

		public override void Upload(XiLogLogger logger)
		{
			DigitalChannelArgs objArgs = logger.GetDigitalChannelConfig(Board);

			if(objArgs != null)
			{
				Setup(objArgs);
			}

			GetFlowTotal(logger);

			BaseUpload(logger);

		}
		
		public void Setup(DigitalChannelArgs cfg)
		{
			// set the logging function
			Enabled = (cfg.SensorType == 0) ? false : true;
			
			LoggingFunction = LookupDescription(cfg.ChannelDescription);

			DailyReports = cfg.SMSReportFlag;

			Units = cfg.Units;

			// first determine the sensor index, then set the sensor type to see if it is custom.
			Sensor = DigitalSensors.Instance.LookUp(cfg.SensorIndex) as DigitalSensor;
			// The looked-up sensor is replaced by one carrying the logger's type value, because
			// the logger reports sensors as generic.
			Sensor.SensorType = new DigitalSensorType((DigitalSensorType.DigitalType)cfg.SensorType);
			// These come after the sensor because a new sensor brings its own defaults. The device
			// values must win.
			AuxPower = cfg.ExternalPower;
			VoltageDoubler = cfg.VoltageDoubler;

			// Pulse channels offer only raw values, so an unrecognised or empty description falls
			// back to that.
			if(LoggingFunction == LoggingFunctionEnum.Unspecified)
				LoggingFunction = LoggingFunctionEnum.RAW_VALUES;

            // FCAL does not belong to sensor above, because sensor index and type will not change between reads/writes.
            FCAL_A = cfg.FCALA;
            // Assigned last so these values win over any set earlier, and the CCD flag is raised
            // by Setup itself.
            FCAL_B = cfg.FCALB;
		}

		public override void DownloadChanges(XiLogLogger logger)
		{
			// Flow total is written only for enabled channels; the flag stays dirty while
			// disabled, so it is sent once the channel is enabled.
			if(IsFlagDirty(Flags.FLOW_TOTAL) && Enabled)
			{
                logger.SetFlowTotal(Board, FlowTotal);
				ClearDirtyFlag(Flags.FLOW_TOTAL);
			}

			if(IsDirty)
			{
				DigitalChannelArgs objNewCfg = new DigitalChannelArgs();
                string sensorName = "";

				// description is used to determine what the logging function is
				objNewCfg.ChannelDescription = ChannelDownloadDescription();

				objNewCfg.Units = Units;

				if(Enabled)
				{
					DigitalSensor s = Sensor as DigitalSensor;

					// The sensor index is sent only when the sensor itself changed; otherwise the
					// field keeps the default of a new argument object.
					if(s.IsDirty)
						objNewCfg.SensorIndex = s.Index;

					if(IsFlagDirty(Flags.CCD))
						objNewCfg.SMSReportFlag = DailyReports;

					// we need to always send down the sensor type because sensors are always uploaded as generic.
					objNewCfg.SensorType = s.SensorType.Value();
					
					if(IsFlagDirty(Flags.CCD))
						objNewCfg.ExternalPower = AuxPower;

					if(IsFlagDirty(Flags.CCD))
						objNewCfg.VoltageDoubler = VoltageDoubler;

					if(IsFlagDirty(Flags.CCD))
						objNewCfg.FCALA = FCAL_A;

					if(IsFlagDirty(Flags.CCD))
						objNewCfg.FCALB = FCAL_B;

                    sensorName = s.Name;

				}
				else
				{
					// A type of zero tells the logger the channel is disabled; no other sensor
					// fields are sent.
					objNewCfg.SensorType = 0;
				}

				logger.SetDigitalChannelConfig(Board, objNewCfg);

#region apply special flash firing changes
                // sensorName stays empty for a disabled channel, so timing tables are written only
                // for enabled channels using these meters, and only after the channel config.
                if (sensorName == "PrimeProbe 2" || sensorName == "PrimeMag")
                {
                    logger.SetFlashFiringTable(0, 128);
                }
                else if (sensorName == "Socam/Meinecke OD 07-24V")
                {
                    logger.SetFlashFiringTable(0, 512);
                    logger.SetFlashFiringTable(1, 512);
                    logger.SetFlashFiringTable(2, 512);
                }
#endregion
			}

			BaseDownloadChanges(logger);
		}
		
		public override void DownloadAll(XiLogLogger logger)
		{
			// Marks everything dirty so DownloadChanges sends the full config, including flow
			// total.
			SetDirty();

			DownloadChanges(logger);
			
			BaseDownloadAll(logger);
		}
		
		/// <summary>
		/// Sets the appropriate sensor with the given sensor definition
		/// </summary>
		public override void SetSensor(string name)
		{
			// An empty name leaves the current sensor untouched.
			if(name.Length > 0)
			{
				Sensor s = DigitalSensors.Instance.LookUp(name);
				SetSensor((DigitalSensor)s);
			}
		}

		/// <summary>
		/// Copies values into the existing sensor object rather than replacing it, so references
		/// held elsewhere stay valid.
		/// </summary>
		public void SetSensor(DigitalSensor s)
		{
			Sensor.Copy(s);
			SetDirty(Flags.CCD, true);
			// only set FCAL if a new sensor is being set.
			if(s != null)
			{
				// Both calibration factors reset to the sensor default, overwriting any
				// user-entered values.
				FCAL_A = s.DefaultFCal;
				FCAL_B = s.DefaultFCal;
			}
		}


		/// <summary>
		/// Get all available logging functions
		/// </summary>
		public override LoggingFunctionType[] GetLoggingFunctions(BaseSensorType sensorType)
		{
			return new LoggingFunctionType[]{new LoggingFunctionType(LoggingFunctionEnum.RAW_VALUES)};
		}

		public override void LoadXml(System.Xml.XmlElement e, System.Xml.XmlDocument doc)
		{
			XmlHelper helper = new XmlHelper(doc);

			// The base load reapplies the sensor's defaults, so the saved values are read after it.
			BaseLoadXml(e, doc);

			FlowTotal = helper.GetItemInt(e, "FlowTotal");
			AuxPower = helper.GetItemBool(e, "ExternalPower");
			VoltageDoubler = helper.GetItemBool(e, "VoltageDoubler");
			DigitalSensorType type = DigitalSensorTypes.LookUp(helper.GetItemInt(e, "SensorType"));
			if(type != null)
				((DigitalSensorType)SensorType).Copy(type);

			FCAL_A = (float)helper.GetItemDouble(e, "FCAL_A");
			FCAL_B = (float)helper.GetItemDouble(e, "FCAL_B");
			ClearDirtyFlags();
		}

		public override void SaveXml(System.Xml.XmlElement e, System.Xml.XmlDocument doc)
		{
			BaseSaveXml(e, doc);

			XmlHelper helper = new XmlHelper(doc);

			helper.SaveItem(e, "FlowTotal", FlowTotal);
			helper.SaveItem(e, "FCAL_A", FCAL_A);
			helper.SaveItem(e, "FCAL_B", FCAL_B);
			helper.SaveItem(e, "SensorType", SensorType.Value());
			helper.SaveItem(e, "ExternalPower", AuxPower);
			helper.SaveItem(e, "VoltageDoubler", VoltageDoubler);

		}

		// data element must match the order in variables
		public override void GetValues(ArrayList arData)
		{
			base.GetValues(arData);

			arData.Add(XiLogRes.GetResourceString("srFlowTotal"));
			arData.Add(FlowTotal.ToString());
			arData.Add(XiLogRes.GetResourceString("srFCALA"));
			arData.Add(FCAL_A.ToString());
			arData.Add(XiLogRes.GetResourceString("srFCALB"));
			arData.Add(FCAL_B.ToString());
			arData.Add(XiLogRes.GetResourceString("srExternalPower"));
			arData.Add(AuxPower.ToString());
			arData.Add(XiLogRes.GetResourceString("srVoltageDoubler"));
			arData.Add(VoltageDoubler.ToString());
		}

		public override void SetDirty()
		{
			BaseSetDirty();
		}

		public override void Reset()
		{
			BaseReset();
			// Writes the fields directly so resetting does not mark the CCD flag dirty.
			m_FCAL_A = 0.0f;
			m_FCAL_B = 0.0f;
		}

		/// <summary>
		/// valid data units of the logging function.
		/// </summary>
		public override DataUnit[] GetDataUnits(LoggingFunctionEnum e)
		{
			DataUnitsEnum[] data = new DataUnitsEnum[1];

			data[0] = DataUnitsEnum.Count;

			return DataUnits.GetDataUnits(data);
		}

		/// <summary>
		/// filter out rain types depending on type.
		/// </summary>
		/// <param name="cmbSensorTypes"></param>
		public static void CheckSensorTypeList(DigitalSensor sensor, ComboBox cmbSensorTypes)
		{
			DigitalSensorType[] rainTypes;

			// Custom sensors may not use rain types; other sensors get every missing rain type
			// added, compared by SensorType so none appear twice.
			if(sensor.IsCustom)
			{
				// Items are collected first because the combo list cannot be changed while it is
				// being enumerated.
				ArrayList al = new ArrayList();

				foreach(DigitalSensorType type in cmbSensorTypes.Items)
				{
					if(type.IsRainType)
					{
						al.Add(type);
					}
				}

				foreach(DigitalSensorType type in al)
				{
					cmbSensorTypes.Items.Remove(type);
				}

			}
			else
			{
				rainTypes = DigitalSensorTypes.GetRainTypes();

				foreach(DigitalSensorType type in rainTypes)
				{
					bool bAdd = true;
					foreach(DigitalSensorType type2 in cmbSensorTypes.Items)
					{
						if(type.SensorType == type2.SensorType)
						{
							bAdd = false;
							break;
						}
					}
					if(bAdd)
					{
						cmbSensorTypes.Items.Add(type);
					}
				}
			}
		}

		/// <summary>
		/// Make sure the channel has all the config data necessary.
		/// </summary>
		public override bool Validate(ref string strErrorMsg)
		{
			if(Enabled)
			{
				base.Validate(ref strErrorMsg);
                // && binds tighter than ||: a zero FCAL_A always fails, a zero FCAL_B fails only
                // on combination meters.
                if (FCAL_A == 0.0 || FCAL_B == 0.0 && IsFCAL_B_Available)
				{
					strErrorMsg += XiLogRes.GetResourceString("srErrFCAL");
					strErrorMsg += "\r\n";
				}
			}

			// An error message already present on entry also fails validation, even for a disabled
			// channel.
			if(strErrorMsg.Length >  0)
				return false;		// something missing or incorrect
			
			return true;			// all checks have passed
		}


	}
}
