using System;
using System.Globalization;

namespace Valmebex.Logger.XiLog.HW.Args
{
    /// <summary>
    /// The CCA and CCD parameter texts: a field never set is left empty, numbers use the invariant
    /// culture and flags are 1/0.
    /// </summary>
    internal static class ChannelParameters
    {
        public static string Text(int? value)
        {
            return value.HasValue ? value.Value.ToString(CultureInfo.InvariantCulture) : "";
        }

        public static string Text(bool? value)
        {
            return value.HasValue ? (value.Value ? "1" : "0") : "";
        }

        public static string Text(float? value)
        {
            return value.HasValue ? value.Value.ToString("R", CultureInfo.InvariantCulture) : "";
        }

        /// <summary>
        /// The fields joined by commas; "" when none is set.
        /// </summary>
        public static string Join(string[] fields)
        {
            return string.Join("", fields).Length == 0 ? "" : string.Join(",", fields);
        }

        /// <summary>
        /// Hands each field of a reply that is set (not empty) to setField, with its position.
        /// </summary>
        public static void ForEachSet(string[] fields, Action<int, string> setField)
        {
            for (int i = 0; i < fields.Length; i++)
            {
                string s = fields[i].Trim();
                if (s.Length > 0) setField(i, s);
            }
        }

        public static int ParseInt(string s)
        {
            return int.Parse(s, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        public static float ParseFloat(string s)
        {
            return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
