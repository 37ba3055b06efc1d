using System;
using System.Collections.Generic;
using System.Globalization;

namespace Valmebex.Logger.XiLog.HW
{
    /// <summary>
    /// One channel's event trigger set, daily (ET) or windowed (DET): an event is raised above the
    /// high threshold or below the low threshold. A threshold of 0 is not in use.
    /// Device text: "high,low", numbers in invariant culture.
    /// </summary>
    public class Triggers
    {
        private float m_HighThreshold = 0f;
        private float m_LowThreshold = 0f;
        private bool m_bDirty = false;

        public Triggers()
        {
        }

        #region Properties
        public bool IsDirty
        {
            get { return m_bDirty; }
            set { m_bDirty = value; }
        }

        /// <summary>
        /// Setting marks the set dirty.
        /// </summary>
        public float HighThreshold
        {
            get { return m_HighThreshold; }
            set
            {
                m_HighThreshold = value;
                m_bDirty = true;
            }
        }

        /// <summary>
        /// Setting marks the set dirty.
        /// </summary>
        public float LowThreshold
        {
            get { return m_LowThreshold; }
            set
            {
                m_LowThreshold = value;
                m_bDirty = true;
            }
        }
        #endregion

        /// <summary>
        /// The device parameter text, "high,low"; Parse reads it back.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0},{1}",
                m_HighThreshold.ToString("R", CultureInfo.InvariantCulture),
                m_LowThreshold.ToString("R", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Reads "high,low". A missing or empty field keeps its current value. Fields are written
        /// directly, so parsing does not mark the set dirty.
        /// </summary>
        public void Parse(string settings)
        {
            string[] input = settings.Split(',');

            if (input.Length > 0 && input[0].Trim().Length > 0)
                m_HighThreshold = float.Parse(input[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);

            if (input.Length > 1 && input[1].Trim().Length > 0)
                m_LowThreshold = float.Parse(input[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// False when both thresholds are in use and the high one is not above the low one.
        /// </summary>
        public bool Validate()
        {
            if (m_HighThreshold != 0f && m_LowThreshold != 0f && m_HighThreshold <= m_LowThreshold)
                return false;
            return true;
        }

        /// <summary>
        /// One report row per threshold in use: "&gt; high" and "&lt; low". None when no threshold
        /// is in use.
        /// </summary>
        public string[] DisplayStrings()
        {
            List<string> rows = new List<string>();
            if (m_HighThreshold != 0f)
                rows.Add("> " + m_HighThreshold.ToString(CultureInfo.InvariantCulture));
            if (m_LowThreshold != 0f)
                rows.Add("< " + m_LowThreshold.ToString(CultureInfo.InvariantCulture));
            return rows.ToArray();
        }
    }
}
