/*
 * Holds the main and auxiliary battery fail voltages read from a text response, with NaN meaning
 * no value was reported. ParseResponse puts the first parameter into the main voltage and a second
 * one, if present, into the auxiliary voltage, and it throws when there are no parameters.
 */
#region

using Valmebex.Logger;
using Valmebex.Logger.Text;

#endregion

namespace Valmebex.Logger.XiLog.HW.Args
{
    public class BatteryFailVoltsResponseEventArgs : TextLoggerResponseEventArgs, ILoggerResponseEventArgs
    {
        /// <summary>
        /// NaN until parsed and again after Clear, so callers can spot an unreported voltage with
        /// double.IsNaN.
        /// </summary>
        public double MainBatteryFailVoltage = double.NaN;
        public double AuxBatteryFailVoltage = double.NaN;

        #region ILoggerResponseEventArgs Members

        public BatteryFailVoltsResponseEventArgs() : base(null)
        {
        }

        public BatteryFailVoltsResponseEventArgs(TextLoggerResponseEventArgs obj) : base(obj)
        {
        }

        bool ILoggerResponseEventArgs.ParseResponse(LoggerResponseEventArgs objLoggerResponseEventArgs, Logger objLogger)
        {
            bool bReturn = true;
            var objArgs = objLoggerResponseEventArgs as TextLoggerResponseEventArgs;

            if (objArgs.Parameters.Length > 0)
            {
                MainBatteryFailVoltage = TextLogger.EnglishDoubleParse(objArgs.Parameters[0], false);
                // A reply with one parameter sets only the main voltage. The auxiliary field keeps
                // its earlier value, which is NaN after construction or Clear.
                if (objArgs.Parameters.Length > 1)
                {
                    AuxBatteryFailVoltage = TextLogger.EnglishDoubleParse(objArgs.Parameters[1], false);
                }
            }
            else
            {
                throw new TextLoggerException(objArgs.SiteDesc, XiLogRes.GetResourceString("srIncorrectCommandFormat"), objArgs.TextResponse);
            }
            return bReturn;
        }

        void ILoggerResponseEventArgs.Clear()
        {
            MainBatteryFailVoltage = double.NaN;
            AuxBatteryFailVoltage = double.NaN;
        }

        #endregion
    }
}
