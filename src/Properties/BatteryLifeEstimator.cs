using System;
using Valmebex.Logger.XiLog.HW;
using Valmebex.Logger.XiLog.HW.Sensors;

namespace Valmebex.Logger.XiLog.HW.Properties
{
    public class BatteryLifeEstimator
    {
        /// <summary>
        /// Inputs to a rough average-current model: consumption is converted to battery-side mA and
        /// then divided into the pack capacity.
        /// </summary>
        const double BatteryPackCapacity = 13200;       // mAh

        // Current consumption of the logger
        const double LoggerCurrent = 120.86f;           // uA

        // Modem current consumption
        const double ModemOffModeCurrent = 0;         // mA
        const double ModemStandbyModeCurrent = 3.5;     // mA
        const double ModemTransmitModeCurrent = 300;  // mA

        // Supply efficiency = W used / power input 
        const double SupplyEfficiencyStandbyMode = 78;  // %
        const double SupplyEfficiencyTransmitMode = 85; // %

        // Battery voltage (7.2 typical)
        const double BatteryVoltage = 7.2;              // V

        // Modem Voltage input 
        const double ModemVoltage = 4.2;                // V

        // Battery current draw = W / V
        const double BatteryCurrentOffMode = 
			(LoggerCurrent / 1000.0f) + ModemOffModeCurrent;          // mA
        /// <summary>
        /// Modem power is scaled by supply efficiency and battery voltage. Example: 3.5 mA × 4.2 V
        /// / 0.78 / 7.2 V ≈ 2.62 mA, plus about 0.12 mA for the logger, gives about 2.74 mA.
        /// </summary>
        const double BatteryCurrentStandbyMode = 
			BatteryCurrentOffMode + (ModemStandbyModeCurrent * ModemVoltage) / (1.0f * (SupplyEfficiencyStandbyMode / 100.0f)) / (1.0f * BatteryVoltage); // mA
        /// <summary>
        /// Example: 300 mA × 4.2 V / 0.85 / 7.2 V ≈ 205.9 mA, plus about 0.12 mA, gives about 206
        /// mA.
        /// </summary>
        const double BatteryCurrentTransmitMode =
			BatteryCurrentOffMode + (ModemTransmitModeCurrent * ModemVoltage) / (1.0f * (SupplyEfficiencyTransmitMode / 100.0f)) / (1.0f * BatteryVoltage); // mA

        // Modem data transmission duty cycle in transmit mode
        const double ModemTransmitModeDutyCycle = 0.0006944444444444445;

        // The average battery current while transmitting:
        const double AverageBatteryCurrentTransmitMode =
			ModemTransmitModeDutyCycle * BatteryCurrentTransmitMode; // mA

        /// <summary>
        /// The estimate is capped at 1825 days.
        /// </summary>
        const int MaxLifeDays = 365 * 5;        // Maximum life is max of 5 years
        const long MaxLife = MaxLifeDays * 24 * 60 * 60;

        public BatteryLifeEstimator()
        {
        }

        /// <summary>
        /// With no standby days selected, the method returns the 5-year cap straight away.
        /// </summary>
        public TimeSpan CalculateBatteryLife(XiLogProperties props)
        {
            int numDays = this.GetStandbyModeDaysCount(props);
            if (numDays == 0)
                return new TimeSpan(MaxLifeDays, 0, 0, 0, 0);

            double AverageBatteryCurrent = 0;
            double BatterySchedule = 0;

            TimeSpan start = new TimeSpan(0, props.Standby.Start.Hour, props.Standby.Start.Minute, props.Standby.Start.Second, 0);
            TimeSpan end = new TimeSpan(0, props.Standby.End.Hour, props.Standby.End.Minute, props.Standby.End.Second, 0);
            long numSecondsPerDay = 0;

            // When the end time is before the start, the window runs over midnight; equal times
            // give zero standby seconds.
            if (start < end)
            {
                numSecondsPerDay = (long)end.Subtract(start).TotalSeconds;
            }
            else if (start > end)
            {
                numSecondsPerDay = (long)TimeSpan.FromDays(1).Subtract(start.Subtract(end)).TotalSeconds;
            }

            // The fraction of the week with standby, for example 5 weekdays gives 5/7 ≈ 0.714.
            BatterySchedule = numDays / 7.0f;
           
            // Average battery current off mode
            AverageBatteryCurrent = BatteryCurrentOffMode;
            // Modem standby current for the scheduled part of the week
            AverageBatteryCurrent += BatterySchedule * (numSecondsPerDay / (24.0f * 60.0f * 60.0f)) * (BatteryCurrentStandbyMode - BatteryCurrentOffMode);

            // Extra current while transmitting
            AverageBatteryCurrent += ModemTransmitModeDutyCycle * (BatteryCurrentTransmitMode - BatteryCurrentStandbyMode);
            
            // Battery life = battery pack capacity / battery cell average current use
            long numBatteryLifeSeconds = (long)((BatteryPackCapacity * 60.0f * 60.0f) / AverageBatteryCurrent);
            // Results above the cap are clamped to 1825 days.
            if (numBatteryLifeSeconds > MaxLife)
                return new TimeSpan(MaxLifeDays, 0, 0, 0, 0);
            // Converting to whole minutes drops any remaining seconds.
            return new TimeSpan(0, 0, (int)numBatteryLifeSeconds / 60, 0, 0);
        }

        /// <summary>
        /// Counts the days ticked in the standby schedule, from 0 to 7.
        /// </summary>
        private int GetStandbyModeDaysCount(XiLogProperties props)
        {
            int count = 0;
            if (props.Standby.Days.Monday)
                count++;
            if (props.Standby.Days.Tuesday)
                count++;
            if (props.Standby.Days.Wednesday)
                count++;
            if (props.Standby.Days.Thursday)
                count++;
            if (props.Standby.Days.Friday)
                count++;
            if (props.Standby.Days.Saturday)
                count++;
            if (props.Standby.Days.Sunday)
                count++;
            return count;
        }

    }
}
