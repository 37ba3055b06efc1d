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
