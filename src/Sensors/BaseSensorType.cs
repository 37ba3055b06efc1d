namespace Valmebex.Logger.XiLog.HW.Sensors
{
    /// <summary>
    /// Abstract class for sensor types
    /// </summary>
    public abstract class BaseSensorType
    {
        /// <summary>
        /// Each sensor type is a single value such as an enum code; derived types must implement
        /// Copy to copy that value and mark the type dirty.
        /// </summary>
        private bool m_blnDirty = false;

        protected BaseSensorType() { }

        abstract public string NameEx();

        abstract public int Value();

        /// <summary>
        /// Name is the untranslated code name from NameEx, which differs from a translated
        /// ToString.
        /// </summary>
        public string Name
        {
            get { return NameEx(); }
        }

        abstract public void Copy(BaseSensorType rhs);

        /// <summary>
        /// Has the sensor changed or been updated?
        /// </summary>
        internal bool IsDirty
        {
            get { return m_blnDirty; }
            set { m_blnDirty = value; }
        }
    }
}
