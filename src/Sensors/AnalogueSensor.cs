namespace Valmebex.Logger.XiLog.HW.Sensors
{
    using System;
    using DalleRex.CommonData;
    using Valmebex.Logger;
    using Valmebex.Logger.XiLog.HW;
    using Valmebex.Logger.XiLog.HW.Utilities;

    /// <summary>
    /// Analogue Sensor
    /// </summary>
    public class AnalogueSensor : Sensor
    {
        /// <summary>
        /// The unit notes beside these fields are the original letters; the catalogue in
        /// AnalogueSensors gives base and span in bar, volts or mA, sensitivity in mV/span and zero
        /// offset in mV.
        /// </summary>
        private float m_BaseValue;			// V
        private float m_Span;				// V
        private float m_Sensitivity;		// K
        private float m_ZeroOffset;			// V

        /// <summary>
        /// Default contructor
        /// </summary>
        public AnalogueSensor()
            : this(-1, XiLogRes.GetResourceString("NO_SENSOR"),
                           AnalogueSensorType.AnalogueType.NO_SENSOR, -1, -1, -1, -1, LoggingFunctionEnum.General)
        {
        }

        /// <summary>
        /// Retrieve the anlogue sensor to look up from the AnalogueSensors collection.
        /// </summary>
        public AnalogueSensor(int sensorIndex)
            : this()
        {
            this.Copy(AnalogueSensors.Instance.LookUp(sensorIndex));
        }

        /// <summary>
        /// Constructor for the Analogue type
        /// </summary>
        /// <param name="index">Sensor index in combo</param>
        /// <param name="SensorName">User-defined sensor name</param>
        /// <param name="SensorType">Analogue Sensor type</param>
        /// <param name="baseValue">Base value in Volts</param>
        /// <param name="span">Span in Volts</param>
        /// <param name="sensitivity">Sensitivity</param>
        /// <param name="zeroOffset">Zero Offset in Volts</param>
        /// <param name="defLogging">Default logging function</param>
        public AnalogueSensor(int index, string SensorName, AnalogueSensorType.AnalogueType SensorType,
            float baseValue, float span, float sensitivity, float zeroOffset, LoggingFunctionEnum defLogging)
            : base(index, SensorName, defLogging)
        {
            this.m_objSensorType = new AnalogueSensorType(SensorType);
            this.m_BaseValue = baseValue;
            this.m_Span = span;
            this.m_Sensitivity = sensitivity;
            this.m_ZeroOffset = zeroOffset;
        }

        /// <summary>
        /// Ignores anything that is not an AnalogueSensor, including null, and leaves this instance
        /// unchanged.
        /// </summary>
        public override void Copy(Sensor sensor)
        {
            AnalogueSensor aSensor = sensor as AnalogueSensor;
            if (aSensor == null)
                return;

            this.BaseCopy(aSensor);
            this.m_BaseValue = aSensor.m_BaseValue;
            this.m_Span = aSensor.m_Span;
            this.m_Sensitivity = aSensor.m_Sensitivity;
            this.m_ZeroOffset = aSensor.m_ZeroOffset;
        }

        /// <summary>
        /// Voltage and current inputs offer Pressure and Current units; every other analogue type
        /// offers Pressure only.
        /// </summary>
        public override DataUnit[] GetDataUnits()
        {
            AnalogueSensorType.AnalogueType type = ((AnalogueSensorType)this.m_objSensorType).SensorType;
            switch (type)
            {
                case AnalogueSensorType.AnalogueType.VOLTAGE:
                case AnalogueSensorType.AnalogueType.CURRENT:
                    {
                        DataUnitsEnum[] units = { DataUnitsEnum.Pressure, DataUnitsEnum.Current };
                        return DataUnits.GetDataUnits(units);
                    }
                default:
                    {
                        DataUnitsEnum[] units = { DataUnitsEnum.Pressure };
                        return DataUnits.GetDataUnits(units);
                    }
            }
        }

        // Read-only properties

        /// <summary>
        /// Returns Base Value for Analogue sensor
        /// </summary>
        public float BaseValue
        {
            get { return this.m_BaseValue; }
        }

        /// <summary>
        /// Returns the Span for Analogue sensor
        /// </summary>
        public float Span
        {
            get { return this.m_Span; }
        }

        /// <summary>
        /// Returns the sensitivity for Analogue sensor
        /// </summary>
        public float Sensitivity
        {
            get { return this.m_Sensitivity; }
        }

        /// <summary>
        /// Returns the sensitivity reference units for Analogue sensor
        /// </summary>
        public DataUnit OffsetMeasurement
        {
            // Returns null for transducers and any type other than voltage, current or chlorine,
            // so callers must check for null.
            get
            {
                switch (((AnalogueSensorType)this.m_objSensorType).SensorType)
                {
                    case AnalogueSensorType.AnalogueType.VOLTAGE:
                    case AnalogueSensorType.AnalogueType.CURRENT:
                        return DataUnits.LookUp(DataUnitsEnum.Millivolts);
                    case AnalogueSensorType.AnalogueType.CHLORINE:
                        return DataUnits.LookUp(DataUnitsEnum.mVPerPPM);
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Returns a zero offset for Analogue sensor
        /// </summary>
        public float ZeroOffset
        {
            get { return this.m_ZeroOffset; }
        }
    }

}
