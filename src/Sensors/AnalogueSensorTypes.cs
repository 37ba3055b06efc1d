/*
 * Wraps each analogue sensor enum value in a sensor type object and gathers one of each into an
 * enumerable collection. Display names come from resource strings keyed by the enum name, falling
 * back to the name itself. The static LookUp overloads find a type by enum value, integer code or
 * name, and each call builds a fresh collection.
 */
#region

using System;
using System.Collections;
using Valmebex.Logger.XiLog.HW.Utilities;

#endregion

namespace Valmebex.Logger.XiLog.HW.Sensors
{
    //==========================================================================
    public class AnalogueSensorType : BaseSensorType
    {
        private AnalogueType m_enSensorType;

        public AnalogueType SensorType
        {
            get { return m_enSensorType; }
        }

        public AnalogueSensorType(AnalogueType a_enTypeA)
        {
            m_enSensorType = a_enTypeA;
        }

        public void Copy(AnalogueSensorType rhs)
        {
            // Marks the object dirty, so a copy counts as a change even when the type stays the
            // same.
            m_enSensorType = rhs.m_enSensorType;
            IsDirty = true;
        }

        //--------------------------------------------------------------------------
        public override string ToString()
        {
            return NameEx();
        }

        public override int Value()
        {
            return (int) m_enSensorType;
        }

        public override string NameEx()
        {
            // The resource key is the enum name, so CHLORINE uses the key "CHLORINE". With no
            // resource text for that key, the result is "CHLORINE".
            string sName = XiLogLogger.GetResourceString("" + m_enSensorType);
            return sName == null || sName.Length == 0 ? "" + m_enSensorType : sName;
        }

        public override void Copy(BaseSensorType rhs)
        {
            Copy(rhs as AnalogueSensorType);
        }

        public enum AnalogueType
        {
            NO_SENSOR = 0,
            TRANSDUCER = 1,
            VOLTAGE = 2,
            CURRENT = 3,
            CHLORINE = 4
        }
    } // AnalogueSensorType


    //==========================================================================
    public class AnalogueSensorTypes : IEnumerable
    {
        private readonly ArrayList m_SensorsTypes = new ArrayList();

        public AnalogueSensorTypes()
        {
            foreach (AnalogueSensorType.AnalogueType type in Enum.GetValues(typeof (AnalogueSensorType.AnalogueType)))
            {
                m_SensorsTypes.Add(new AnalogueSensorType(type));
            }
        }

        public static AnalogueSensorType LookUp(AnalogueSensorType.AnalogueType type)
        {
            // Each call builds new objects, so the returned instance is never shared with other
            // callers, and a Copy made into it stays local.
            var sensorTypes = new AnalogueSensorTypes();
            for (int index = 0; index < sensorTypes.m_SensorsTypes.Count; index++)
            {
                var e = (AnalogueSensorType) sensorTypes.m_SensorsTypes[index];
                if (e.SensorType == type)
                {
                    return e;
                }
            }


            return null;
        }

        public static AnalogueSensorType LookUp(int type)
        {
            var sensorTypes = new AnalogueSensorTypes();
            for (int index = 0; index < sensorTypes.m_SensorsTypes.Count; index++)
            {
                var e = (AnalogueSensorType) sensorTypes.m_SensorsTypes[index];
                // Matches on the integer value: 4 returns the CHLORINE entry, and a value outside
                // 0 to 4, such as 7, returns null.
                if (e.Value() == type)
                {
                    return e;
                }
            }


            return null;
        }

        public static AnalogueSensorType LookUp(string type)
        {
            var sensorTypes = new AnalogueSensorTypes();
            for (int index = 0; index < sensorTypes.m_SensorsTypes.Count; index++)
            {
                var e = (AnalogueSensorType) sensorTypes.m_SensorsTypes[index];
                // The comparison is exact and case-sensitive against the enum name. "VOLTAGE"
                // matches, while "Voltage" or a translated name from NameEx gives null.
                if (e.SensorType.ToString() == type)
                {
                    return e;
                }
            }


            return null;
        }

        #region IEnumerable Members

        /// <summary>
        /// Implemented explicitly, so foreach works on the collection, but GetEnumerator is
        /// reachable only through an IEnumerable reference.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Enumerator(m_SensorsTypes);
        }

        #endregion
    } // AnalogueSensorTypes
}
