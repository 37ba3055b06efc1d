namespace Valmebex.Logger.XiLog.HW.Sensors
{
    using System;
    using Valmebex.Logger;

    /// <summary>
    /// Sensor Type
    /// </summary>
    public class DigitalSensorType : BaseSensorType 
    {
        private DigitalType m_SensorType;
        /// <summary>
        /// Only SENSOR_TYPE_9 and SENSOR_TYPE_10 are created as rain types by DigitalSensorTypes.
        /// </summary>
        private bool m_bIsRainType = false;

        /// <summary>
        /// Contructor with the rain type flag
        /// </summary>
        public DigitalSensorType(DigitalType t, bool bIsRainType)
            : this(t)
        {
            m_bIsRainType = bIsRainType;
        }

        /// <summary>
        /// Parameterised contructor
        /// </summary>
        /// <param name="t">Sensor type</param>
        public DigitalSensorType(DigitalType t) 
        {
            m_SensorType = t;
        }

        public bool IsRainType
        {
            get { return m_bIsRainType; }
        }

        public override string ToString()
        {
            // Falls back to the enum name when there is no resource string for this type.
            string s = XiLogLogger.GetResourceString(m_SensorType.ToString());
            if (s.Length > 0)
                return s;
            else
                return m_SensorType.ToString();
        }

        /// <summary>
        /// Returns the Sensor type name
        /// </summary>
        public override string NameEx()
        {
            return m_SensorType.ToString();
        }

        /// <summary>
        /// Return the sensor type code
        /// </summary>
        public DigitalType SensorType
        {
            get { return m_SensorType; }
        }

        /// <summary>
        /// Return the sensor type value as an integer
        /// </summary>
        /// <returns>Code as an integer</returns>
        public override int Value()
        {
            return (int)m_SensorType;
        }

        /// <summary>
        /// Copies sensor data from rhs to this sensorType
        /// </summary>
        /// <param name="rhs">
        /// The source digital sensor type data to copy.
        /// </param>
        public override void Copy(BaseSensorType rhs)
        {
            // A non-digital rhs casts to null, and the overload below then throws when it reads
            // rhs.
            this.Copy(rhs as DigitalSensorType);
        }

        /// <summary>
        /// Copies the code and the rain flag and marks the type dirty.
        /// </summary>
        public void Copy(DigitalSensorType rhs)
        {
            this.m_SensorType = rhs.m_SensorType;
            this.IsDirty = true;
            this.m_bIsRainType = rhs.m_bIsRainType;
        }

        /// <summary>
        /// The numeric values are the codes used by the logger. Gaps such as 5 and 7 are not in
        /// this set, so LookUp for those codes returns null.
        /// </summary>
        public enum DigitalType
        {
            NO_SENSOR = 0,
            SENSOR_TYPE_1 = 1,
            SENSOR_TYPE_2 = 2,
            SENSOR_TYPE_3 = 3,
            SENSOR_TYPE_4 = 4,
            SENSOR_TYPE_6 = 6,
            SENSOR_TYPE_8 = 8,
            SENSOR_TYPE_9 = 9,
            SENSOR_TYPE_10 = 10
        }
    }
}
