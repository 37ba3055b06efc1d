namespace Valmebex.Logger.XiLog.HW.Sensors
{
    using System;
    using Valmebex.Logger;
    using DalleRex.CommonData;
    using Valmebex.Logger.XiLog.HW;
    using Valmebex.Logger.XiLog.HW.Utilities;


    /// <summary>
    /// Sensor Entity
    /// </summary>
    public abstract class Sensor
    {
        /// <summary>
        /// Set by derived constructors; BaseCopy calls Copy on it, so it must be non-null before
        /// BaseCopy runs.
        /// </summary>
        protected BaseSensorType m_objSensorType;
        private string m_strName = "";
        private bool m_blnDirty = false;
        private LoggingFunctionEnum m_enLoggingFunction = LoggingFunctionEnum.Instantaneous;
        protected int m_intIndex;

        /// <summary>
        /// Creates a new instance of the Sensor class.
        /// </summary>
        protected Sensor()
        {
        }

        /// <summary>
        /// Creates a new instance of the Sensor class based upon the 
        /// parameters  a_intIndex, a_strName and a_enLoggingFunction.
        /// </summary>
        /// <param name="a_intIndex">
        /// The index of the sensor.
        /// </param>
        /// <param name="a_strName">
        /// The name of the sensor.
        /// </param>
        /// <param name="a_enLoggingFunction">
        /// Default LoggingFunction for the sensor.
        /// </param>
        public Sensor(int a_intIndex, string a_strName, LoggingFunctionEnum a_enLoggingFunction)
        {
            // The name is translated before the index is stored, so an override of
            // TranslateSensorName must rely on its index argument, not on m_intIndex.
            m_strName = TranslateSensorName(a_intIndex, a_strName);
            m_intIndex = a_intIndex;
            m_enLoggingFunction = a_enLoggingFunction;
        }

        /// <summary>
        /// Translates a sensor name if they differ on different boards. Should be overridden
        /// if the sensor name needs to be translated.
        /// </summary>
        protected virtual string TranslateSensorName(int index, string strCurrentName)
        {
            return strCurrentName;
        }

        public LoggingFunctionEnum DefLoggingFunction
        {
            get { return m_enLoggingFunction; }
            set { m_enLoggingFunction = value; }
        }

        /// <summary>
        /// Name of the sensor
        /// </summary>
        public string Name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }

        /// <summary>
        /// Has the sensor changed or been updated?
        /// </summary>
        internal bool IsDirty
        {
            get { return m_blnDirty; }
            set { m_blnDirty = value; }
        }

        /// <summary>
        /// The index of the sensor.
        /// </summary>
        public int Index
        {
            get { return m_intIndex; }
            set { m_intIndex = value; }
        }

        /// <summary>
        /// Base sensor types:  Analogue, Digital etc
        /// </summary>
        public BaseSensorType SensorType
        {
            get { return m_objSensorType; }
            set { m_objSensorType = value; }
        }

        public bool IsCustom { get { return GetCustom(); } }

        protected virtual bool GetCustom()
        {
            return false;
        }

        /// <summary>
        /// Returns the sensor name.
        /// </summary>
        /// <returns>
        /// The sensor name.
        /// </returns>
        public override string ToString()
        {
            return m_strName;
        }

        /// <summary>
        /// Copies the shared fields and marks this sensor dirty. The sensor type is copied into the
        /// existing m_objSensorType rather than replaced, so that object must already exist and
        /// match the source's type.
        /// </summary>
        protected void BaseCopy(Sensor sensorToCopy)
        {
            m_intIndex = sensorToCopy.Index;
            m_strName = sensorToCopy.Name;
            // Throws if this sensor has no sensor type yet.
            this.m_objSensorType.Copy(sensorToCopy.m_objSensorType);
            this.m_enLoggingFunction = sensorToCopy.DefLoggingFunction;
            this.IsDirty = true;
        }

        public abstract void Copy(Sensor sensorToCopy);

        /// <summary>
        /// By default the units depend only on the default logging function; derived classes may
        /// choose units from the sensor type instead.
        /// </summary>
        public virtual DataUnit[] GetDataUnits()
        {
            return DataUnits.GetDataUnits(this.m_enLoggingFunction);
        }
    }

}
