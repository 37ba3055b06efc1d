/*
 * Base collection for sensor catalogues that keeps every sensor in an ordered list plus two
 * hashtables keyed by Index and by Name. Add writes all three, Sort reorders only the list, Get
 * reads by list position, and the LookUp overloads read the hashtables, returning null for a
 * missing key.
 */
namespace Valmebex.Logger.XiLog.HW.Sensors
{
    using System;
    using System.Collections;
    using Valmebex.Logger;
    using DalleRex.CommonData;
    using Valmebex.Logger.XiLog.HW.Utilities;

    /// <summary>
    /// Collection for sensors
    /// </summary>
    public abstract class Sensors : IEnumerable
    {
        protected ArrayList m_Sensors = new ArrayList();
        private Hashtable m_LookUp = new Hashtable();
        private Hashtable m_LookUpName = new Hashtable();

        public Sensors() : base()
        {
        }

        /// <summary>
        /// Exchange sort into ascending name order using culture-sensitive string.Compare; a pair
        /// where either item is not a Sensor is never swapped.
        /// </summary>
        protected void Sort(ArrayList sensors)
        {
            for (int i = 0; i < sensors.Count; i++)
                for (int j = i + 1; j < sensors.Count; j++)
                {
                    Sensor s = sensors[i] as Sensor;
                    Sensor r = sensors[j] as Sensor;

                    if (s != null && r != null && string.Compare(s.Name, r.Name) > 0)
                    {
                        sensors[i] = r;
                        sensors[j] = s;
                    }
                }
        }

        protected void Add(Sensor sensor)
        {
            m_Sensors.Add(sensor);
            // Setting by key replaces any earlier sensor with the same Index or Name, so those
            // lookups return the last one added while the list keeps both.
            this.m_LookUp[sensor.Index] = sensor;
            this.m_LookUpName[sensor.Name] = sensor;

        }

        protected Sensor Get(int index)
        {
            if (index >= 0 && index < m_Sensors.Count)
                return (m_Sensors[index] as Sensor);
            else
                return null;
        }

        public virtual Sensor LookUp(int index)
        {
            object retVal = this.m_LookUp[index];

            if (retVal != null)
                return (retVal as Sensor);
            else
                return null;
        }

        public Sensor LookUp(string name)
        {
            object retVal = this.m_LookUpName[name];

            if (retVal != null)
                return (retVal as Sensor);
            else
                return null;
        }

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Enumerator(m_Sensors);
        }

        #endregion
    }
}
