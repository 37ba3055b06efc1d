namespace Valmebex.Logger.XiLog.HW
{
    /// <summary>
    /// Reads the library's language resources; the same table as XiLogLogger.GetResourceString.
    /// </summary>
    internal static class XiLogRes
    {
        public static string GetResourceString(string key)
        {
            return XiLogLogger.GetResourceString(key);
        }

        /// <summary>
        /// Caption for the library's error message boxes.
        /// </summary>
        public static string GetErrorTitle()
        {
            return GetResourceString("srXiLogLogger");
        }
    } // XiLogRes
}
