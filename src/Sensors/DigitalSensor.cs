/*
 * Describes one digital sensor: its catalogue index, aux power and voltage doubler switches, seven
 * FCAL slots and a default FCAL. Instances are filled from the DigitalSensors registry by index,
 * and Copy moves settings field by field so an existing object takes on another sensor's
 * configuration. The index alone decides whether the sensor counts as a combination meter, rain
 * gauge or custom, and whether a localized name replaces the stored one. FCals hands out only the
 * distinct nonzero calibration values.
 */
using System;
using System.Collections;
using DalleRex.CommonData;

namespace Valmebex.Logger.XiLog.HW.Sensors
{
	public class DigitalSensor:Sensor
	{
		public bool IsCombinationMeter
		{
			get
			{
				if(Index == DigitalSensors.CombinationMeter ||
					Index == DigitalSensors.KentCombinationMeter)
					return true;
				else
					return false;
			}
		}
		
		public bool IsRangeGauge
		{
			get
			{
				if(Index == DigitalSensors.RainGauge)
					return true;
				else
					return false;
			}
		}

		protected override bool GetCustom()
		{
			if(Index == DigitalSensors.Custom)
				return true;
			else
				return false;
		}

		#region internal vars

		private bool m_blnAuxPower;
		private bool m_blnVoltageDoubler;
		/// <summary>
		/// Seven slots, where zero marks an unused slot, since GetFCALS skips zeros.
		/// </summary>
		private float[] m_fltFCAL = new float[7];
		private float m_fltDefaultFCal;

		#endregion


		#region public props
		public bool AuxPower
		{
			get
			{
				return m_blnAuxPower;
			}
			set
			{
				m_blnAuxPower = value;
			}
		}
		
		public bool VoltageDoubler
		{
			get
			{
				return m_blnVoltageDoubler;
			}
			set
			{
				m_blnVoltageDoubler = value;
			}
		}

		public float[] FCals
		{
			get
			{
				return GetFCALS();
			}
			set
			{
				// Stores the given array reference as is, unlike the constructor, which clones.
				m_fltFCAL = value;
			}
		}

		public float DefaultFCal
		{
			get
			{
				return m_fltDefaultFCal;
			}
			set
			{
				m_fltDefaultFCal = value;
			}
		}
		#endregion

		#region construction/destruction

		/// <summary>
		/// Defaults to the No_Sensor entry with seven zero FCALs, a default FCAL of 0 and no
		/// logging function.
		/// </summary>
		public DigitalSensor():this(DigitalSensors.No_Sensor, XiLogRes.GetResourceString("NO_SENSOR"), DigitalSensorType.DigitalType.NO_SENSOR, false, false, new float[7], 0.0f, LoggingFunctionEnum.NONE)
		{
		}

		/// <summary>
		/// Starts from the no-sensor defaults, then takes every setting from the registry entry
		/// with that index.
		/// </summary>
		public DigitalSensor(int sensorIndex)
			:this()
		{
			Copy(DigitalSensors.Instance.LookUp(sensorIndex));
		}

		public DigitalSensor(int a_intIndex, string a_strName, DigitalSensorType.DigitalType a_enSensorType,
			bool a_blnAuxPower, bool a_blnVoltage, float[] a_fltFCal, float a_fltDefault):
			this(a_intIndex, a_strName, a_enSensorType, a_blnAuxPower, a_blnVoltage, a_fltFCal, a_fltDefault, LoggingFunctionEnum.RAW_VALUES)
		{
		}

		public DigitalSensor(int a_intIndex, string a_strName, DigitalSensorType.DigitalType a_enSensorType, 
			bool a_blnAuxPower, bool a_blnVoltage, float[] a_fltFCal, float a_fltDefault, LoggingFunctionEnum a_enDefLogging):
			base(a_intIndex, a_strName, a_enDefLogging)
		{
			m_objSensorType = new DigitalSensorType(a_enSensorType);
			m_blnAuxPower = a_blnAuxPower;
			m_blnVoltageDoubler = a_blnVoltage;
			// Cloned so later changes to the caller's array do not reach this sensor.
			m_fltFCAL = (float[])a_fltFCal.Clone();
			m_fltDefaultFCal = a_fltDefault;
		}

		/// <summary>
		/// Known indexes get a localized name from resources, and any other index keeps the name it
		/// was given.
		/// </summary>
		protected override string TranslateSensorName(int index, string strCurrentName)
		{
			if(index == DigitalSensors.GeneralContactClosure) return XiLogRes.GetResourceString("srGeneralContactClosure");
			if(index == DigitalSensors.Kent4000ReedSwitch) return XiLogRes.GetResourceString("srKent4000ReedSwitch");
			if(index == DigitalSensors.KentCombinationMeter) return XiLogRes.GetResourceString("srKentCombinationMeter");
			if(index == DigitalSensors.CombinationMeter) return XiLogRes.GetResourceString("srCombinationMeter");
			if(index == DigitalSensors.InvensysHRIPulseUnit) return XiLogRes.GetResourceString("srInvensysHRIPulseUnit");
			if(index == DigitalSensors.RainGauge) return XiLogRes.GetResourceString("srRainGauge");
			if(index == DigitalSensors.Custom) return XiLogRes.GetResourceString("srCustom");
			return strCurrentName;
		}

		#endregion

		#region functions
		public override void Copy(Sensor a_objSensor)
		{
			DigitalSensor objSensor = a_objSensor as DigitalSensor;

			// A null or non-digital sensor is ignored, leaving this one unchanged.
			if(objSensor != null)
			{
				base.BaseCopy(a_objSensor);

				m_blnAuxPower = objSensor.m_blnAuxPower;
				m_blnVoltageDoubler = objSensor.m_blnVoltageDoubler;

				// Copies into the existing array element by element, bounded by this sensor's slot
				// count.
				for(int i = 0; i < m_fltFCAL.Length; i++)
				{
					m_fltFCAL[i] = objSensor.m_fltFCAL[i];
				}

				m_fltDefaultFCal = objSensor.m_fltDefaultFCal;
			}
		}

		private float[] GetFCALS()
		{
			// Keys are the values themselves, so duplicates collapse. For example, {2.5, 0, 2.5,
			// 4, 0, 0, 0} yields 2.5 and 4. Hashtable enumeration order is unspecified, so the
			// output need not follow slot order.
			Hashtable        set = new Hashtable();
			foreach (float current in m_fltFCAL)
			{
				// only add valid fcals
				if (current != 0.0f)
					set[current] = current;
			}
			float[] outArray = new float[set.Count];
			int i = 0;
			foreach (DictionaryEntry item in set)
			{
				outArray[i++] = (float)item.Value;
			}
			
			return outArray;
		}


		#endregion

	}
}
