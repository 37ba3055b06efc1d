/*
 * Builds one shared catalogue of digital sensor presets. A fixed table of numbered entries is
 * added and sorted, then followed by an entry built with no arguments and a custom entry at code
 * 99. The static codes serve both as the first argument of each table row and as the custom
 * entry's Index, so callers can refer to a preset by number. The catalogue is created once, when
 * the class is first used, and outside code reaches it only through Instance because the
 * constructor is private.
 */
#region

using System;

#endregion

namespace Valmebex.Logger.XiLog.HW.Sensors
{
    public class DigitalSensors : Sensors
    {
        /// <summary>
        /// Codes for the preset sensors, each passed as the first argument of one table row. Codes
        /// 21 to 26, 34 and 39 to 97 have no preset here, and 98 and 99 appear in no row of the
        /// table.
        /// </summary>
        public static readonly int GeneralContactClosure = 0;
        public static readonly int KentPSM = 1;
        public static readonly int KentMSM = 2;
        public static readonly int KentLRP_PU10 = 3;
        public static readonly int Kent4000ReedSwitch = 4;
        public static readonly int KentHRP_PU100 = 5;
        public static readonly int KentBPG20 = 6;
        public static readonly int Socam_MeineckeOPTO06 = 7;
        public static readonly int SchlumbergerModelTLOS = 8;
        public static readonly int Aquamag = 9;
        public static readonly int Aquaprobe = 10;
        public static readonly int Magmaster = 11;
        public static readonly int Socam_MeineckeK01 = 12;
        public static readonly int Socam_MeineckeK505R = 13;
        public static readonly int Socam_MeineckeK510 = 14;
        public static readonly int Socam_MeineckeR02_2 = 15;
        public static readonly int SchlumbergerModelS = 16;
        public static readonly int Socam_MeineckeRD022 = 17;
        public static readonly int Socam_MeineckeOD06 = 18;
        public static readonly int SchlumbergerCybleHF = 19;
        public static readonly int SchlumbergerCybleLF = 20;
        public static readonly int KentCombinationMeter = 27;
        public static readonly int CombinationMeter = 28;
        public static readonly int RadcomPD100 = 29;
        public static readonly int Aquamaster = 30;
        public static readonly int Socam_MeineckeOD07_24V = 31;
        public static readonly int InvensysHRIPulseUnit = 32;
        public static readonly int RainGauge = 33;

        public static readonly int SiemensMagMeter = 35;
        public static readonly int PrimeProbe2 = 36;

        public static readonly int Kent_PR7 = 37;
        public static readonly int PrimeMag = 38;

        public static readonly int No_Sensor = 98;
        public static readonly int Custom = 99;

        // ************************************************************************
        private static DigitalSensors m_Instance = new DigitalSensors();

        /// <summary>
        /// Each row gives a code, a display name, a digital type, two flags, seven float values and
        /// the value 10. The rows for codes 27, 28 and 33 also give a logging function. As an
        /// instance field, the array is filled before the constructor body runs.
        /// </summary>
        private object[] m_SensorSettings = new[]
            {
                new DigitalSensor(GeneralContactClosure, "General Contact Closure", DigitalSensorType.DigitalType.SENSOR_TYPE_1, false, false, new[] {0.5f, 1, 5, 10, 50, 100, 0}, 10),
                new DigitalSensor(KentPSM, "Kent PSM", DigitalSensorType.DigitalType.SENSOR_TYPE_1, false, false, new[] {0.5f, 5, 50, 0, 0, 0, 0}, 10),
                new DigitalSensor(KentMSM, "Kent MSM", DigitalSensorType.DigitalType.SENSOR_TYPE_1, false, false, new[] {1f, 10, 0, 0, 0, 0, 0}, 10),
                new DigitalSensor(KentLRP_PU10, "Kent LRP/PU10", DigitalSensorType.DigitalType.SENSOR_TYPE_1, false, false, new[] {1f, 10, 100, 0, 0, 0, 0}, 10),
                new DigitalSensor(Kent4000ReedSwitch, "Kent 4000 Reed Switch", DigitalSensorType.DigitalType.SENSOR_TYPE_1, false, false, new[] {100f, 0, 0, 0, 0, 0, 0}, 10),
                new DigitalSensor(KentHRP_PU100, "Kent HRP/PU100", DigitalSensorType.DigitalType.SENSOR_TYPE_1, false, true, new[] {0.1f, 1, 10, 0, 0, 0, 0}, 10),
                new DigitalSensor(KentBPG20, "Kent BPG20", DigitalSensorType.DigitalType.SENSOR_TYPE_8, true, false, new[] {1f, 0, 0, 0, 0, 0, 0}, 10),
                new DigitalSensor(Socam_MeineckeOPTO06, "Socam/Meinecke OPTO06", DigitalSensorType.DigitalType.SENSOR_TYPE_1, true, false, new[] {1f, 10, 100, 0, 0, 0, 0}, 10),
                new DigitalSensor(SchlumbergerModelTLOS, "Schlumberger Model TLOS", DigitalSensorType.DigitalType.SENSOR_TYPE_1, true, false, new[] {0.01f, 0.05f, 0.1f, 0, 2, 10, 100}, 10),
                new DigitalSensor(Aquamag, "Aquamag", DigitalSensorType.DigitalType.SENSOR_TYPE_2, false, true, new[] {1f, 10, 100, 0, 0, 0, 0}, 10),
                new DigitalSensor(Aquaprobe, "Aquaprobe", DigitalSensorType.DigitalType.SENSOR_TYPE_2, false, true, new[] {1f, 10, 100, 0, 0, 0, 0}, 10),
                new DigitalSensor(Magmaster, "Magmaster", DigitalSensorType.DigitalType.SENSOR_TYPE_2, false, true, new[] {1f, 10, 100, 0, 0, 0, 0}, 10),
                new DigitalSensor(Socam_MeineckeK01, "Socam/Meinecke K01", DigitalSensorType.DigitalType.SENSOR_TYPE_1, false, false, new[] {100f, 1000, 10000, 0, 0, 0, 0}, 10),
                new DigitalSensor(Socam_MeineckeK505R, "Socam/Meinecke K505R", DigitalSensorType.DigitalType.SENSOR_TYPE_1, false, false, new[] {0.5f, 5, 0, 0, 0, 0, 0}, 10),
                new DigitalSensor(Socam_MeineckeK510, "Socam/Meinecke K510", DigitalSensorType.DigitalType.SENSOR_TYPE_1, false, false, new[] {0.5f, 1, 5, 10, 100, 1000, 0}, 10),
                new DigitalSensor(Socam_MeineckeR02_2, "Socam/Meinecke R02.2", DigitalSensorType.DigitalType.SENSOR_TYPE_1, false, false, new[] {100f, 1000, 10000, 0, 0, 0, 0}, 10),
                new DigitalSensor(SchlumbergerModelS, "Schlumberger Model S", DigitalSensorType.DigitalType.SENSOR_TYPE_1, false, false, new[] {1f, 10, 100, 1000, 10000, 0, 0}, 10),
                new DigitalSensor(Socam_MeineckeRD022, "Socam/Meinecke RD022", DigitalSensorType.DigitalType.SENSOR_TYPE_1, false, false, new[] {100f, 1000, 10000, 0, 0, 0, 0}, 10),
                new DigitalSensor(Socam_MeineckeOD06, "Socam/Meinecke OD06", DigitalSensorType.DigitalType.SENSOR_TYPE_1, true, false, new[] {1f, 10, 100, 0, 0, 0, 0}, 10),
                new DigitalSensor(SchlumbergerCybleHF, "Schlumberger Cyble HF (5 wire)", DigitalSensorType.DigitalType.SENSOR_TYPE_8, true, false, new[] {0.1f, 1, 10, 100, 1000, 0, 0}, 10),
                new DigitalSensor(SchlumbergerCybleLF, "Schlumberger Cyble LF (2&3 wire)", DigitalSensorType.DigitalType.SENSOR_TYPE_1, false, false, new[] {0.25f, 2.5f, 25, 250, 2500, 0, 0}, 10),
                new DigitalSensor(KentCombinationMeter, "Kent Combination Meter", DigitalSensorType.DigitalType.SENSOR_TYPE_6, false, true, new[] {0.1f, 1, 10, 100, 0, 0, 0}, 10, DalleRex.CommonData.LoggingFunctionEnum.logging_function_standard_1min),
                new DigitalSensor(CombinationMeter, "Combination Meter", DigitalSensorType.DigitalType.SENSOR_TYPE_2, true, false, new[] {0.1f, 1, 10, 100, 0, 0, 0}, 10, DalleRex.CommonData.LoggingFunctionEnum.logging_function_standard_1min),
                new DigitalSensor(RadcomPD100, "Radcom PD100", DigitalSensorType.DigitalType.SENSOR_TYPE_1, true, false, new[] {0.1f, 1, 10, 0, 0, 0, 0}, 10),
                new DigitalSensor(Aquamaster, "Aquamaster", DigitalSensorType.DigitalType.SENSOR_TYPE_2, false, true, new[] {1f, 10, 100, 0, 0, 0, 0}, 10),
                new DigitalSensor(Socam_MeineckeOD07_24V, "Socam/Meinecke OD 07-24V", DigitalSensorType.DigitalType.SENSOR_TYPE_2, true, false, new[] {1f, 10, 100, 0, 0, 0, 0}, 10),
                new DigitalSensor(InvensysHRIPulseUnit, "Invensys HRI Pulse Unit", DigitalSensorType.DigitalType.SENSOR_TYPE_1, true, false, new[] {1f, 10, 100, 0, 0, 0, 0}, 10),
                new DigitalSensor(RainGauge, "Rain Gauge", DigitalSensorType.DigitalType.SENSOR_TYPE_1, false, false, new[] {0.1f, 0.2f, 0.5f, 0, 0, 0, 0}, 10, DalleRex.CommonData.LoggingFunctionEnum.logging_function_rain_2min_rain_hr),
                new DigitalSensor(SiemensMagMeter, "Siemens Mag Meter", DigitalSensorType.DigitalType.SENSOR_TYPE_2, false, true, new[] {1f, 10, 100, 1000, 0, 0, 0}, 10),
                new DigitalSensor(PrimeProbe2, "PrimeProbe 2", DigitalSensorType.DigitalType.SENSOR_TYPE_2, false, true, new[] {1f, 10, 100, 0, 0, 0, 0}, 10),
                new DigitalSensor(Kent_PR7, "Kent PR7", DigitalSensorType.DigitalType.SENSOR_TYPE_8, true, false, new[] {1f, 0, 0, 0, 0, 0, 0}, 10),
                new DigitalSensor(PrimeMag, "PrimeMag", DigitalSensorType.DigitalType.SENSOR_TYPE_2, false, true, new[] {1f, 10, 100, 0, 0, 0, 0}, 10)
            };


        private DigitalSensors()
        {
            // ************************************************************************
            for (int i = 0; i < m_SensorSettings.Length; i++)
            {
                Add((Sensor) m_SensorSettings[i]);
            }

            // The sort covers only the table presets. The entry built with no arguments and the
            // custom entry are added after it and are not part of it.
            Sort(m_Sensors);

            // Built with no arguments, so its settings come from that constructor rather than from
            // the table.
            Add(new DigitalSensor());

            // The custom entry has no row in the table. Its code 99, localized name, default value
            // 10 and seven values are set one by one in CreateCustomSensor.
            CreateCustomSensor();
        }

        /// <summary>
        /// The only way to reach the catalogue from outside. Every caller shares this one object
        /// and sees any change made to it.
        /// </summary>
        public static DigitalSensors Instance
        {
            get { return m_Instance; }
        }


        private void CreateCustomSensor()
        {
            // Create a custom sensor
            var s = new DigitalSensor();
            // The name is looked up once, when the singleton is built, and never again.
            s.Name = XiLogRes.GetResourceString("srCustom");
            s.DefLoggingFunction = DalleRex.CommonData.LoggingFunctionEnum.logging_function_standard_1min;
            s.Index = Custom;
            s.DefaultFCal = 10;
            // Seven values, the same length as every row in the table.
            s.FCals = new[] {1f, 10, 100, 0, 0, 0, 0};
            Add(s);
        }
    }
}
