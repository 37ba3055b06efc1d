/*
 * Lists one DigitalSensorType per member of the DigitalType enum and offers static searches over
 * it by enum value, integer code or enum name, plus a filter for rain types. Every static method
 * builds a fresh collection, so each call returns new DigitalSensorType objects that callers can
 * change without affecting later lookups.
 */
namespace Valmebex.Logger.XiLog.HW.Sensors
{
    using System;
    using System.Collections.Generic;
    using Valmebex.Logger.XiLog.HW.Utilities;
    using System.Collections;

    public class DigitalSensorTypes : IEnumerable
    {
        private ArrayList m_SensorsTypes = new ArrayList();

        public DigitalSensorTypes()
        {
            // Enum.GetValues yields members in order of their numeric values, so the list runs 0,
            // 1, 2, 3, 4, 6, 8, 9, 10.
            foreach (DigitalSensorType.DigitalType objDigitalSensorType in
            Enum.GetValues(typeof(DigitalSensorType.DigitalType)))
            {
                DigitalSensorType obj = null;
                switch (objDigitalSensorType)
                {
                    // Types 9 and 10 are the only ones flagged as rain types; every other member
                    // gets the flag false.
                    case DigitalSensorType.DigitalType.SENSOR_TYPE_9:
                    case DigitalSensorType.DigitalType.SENSOR_TYPE_10:
                        obj = new DigitalSensorType(objDigitalSensorType, true);
                        break;
                    default:
                        obj = new DigitalSensorType(objDigitalSensorType);
                        break;
                }

                if (obj != null)
                    m_SensorsTypes.Add(obj);
            }
        }

        public static DigitalSensorType LookUp(DigitalSensorType.DigitalType type)
        {
            DigitalSensorTypes objTypes = new DigitalSensorTypes();
            foreach (DigitalSensorType objType in objTypes)
            {
                if (objType.SensorType == type)
                {
                    return objType;
                }
            }

            return null;
        }

        /// <summary>
        /// Matches on the numeric code, so codes with no enum member, such as 5 or 7, return null.
        /// </summary>
        public static DigitalSensorType LookUp(int type)
        {
            DigitalSensorTypes objTypes = new DigitalSensorTypes();
            foreach (DigitalSensorType objType in objTypes)
            {
                if (objType.Value() == type)
                {
                    return objType;
                }
            }

            return null;
        }

        /// <summary>
        /// Compares with the enum name exactly and case-sensitively: "SENSOR_TYPE_9" matches, while
        /// "sensor_type_9" returns null.
        /// </summary>
        public static DigitalSensorType LookUp(string type)
        {
            DigitalSensorTypes objTypes = new DigitalSensorTypes();
            foreach (DigitalSensorType objType in objTypes)
            {
                if (objType.SensorType.ToString() == type)
                {
                    return objType;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns a new array in enum order, which gives SENSOR_TYPE_9 then SENSOR_TYPE_10; the
        /// ArrayList is copied into a typed array element by element.
        /// </summary>
        public static DigitalSensorType[] GetRainTypes()
        {
            ArrayList objReturnList = new ArrayList();
            DigitalSensorTypes objTypes = new DigitalSensorTypes();
            foreach (DigitalSensorType objType in objTypes)
            {
                if (objType.IsRainType)
                {
                    objReturnList.Add(objType);
                }
            }
            DigitalSensorType[] arrReturnArray = new DigitalSensorType[objReturnList.Count];
            for (int i = 0; i < arrReturnArray.Length; i++)
            {
                arrReturnArray[i] = (DigitalSensorType)objReturnList[i];
            }
            return arrReturnArray;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Enumerator(m_SensorsTypes);
        }
    }
}
