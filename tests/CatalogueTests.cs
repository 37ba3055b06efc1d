/*
 * Checks the sensor catalogues, the sensor types, how a channel takes over a catalogue sensor, and
 * the settings store. It works only through their public members. The catalogue tests walk the
 * singleton AnalogueSensors and DigitalSensors instances and require every entry to come back as
 * the same object by index and by name before they pin particular entries. The channel tests build
 * a fresh XiLogProperties document and clear its dirty flags, so each dirty check sees one change.
 * The settings tests run inside WithSettings, which points a process-wide environment variable at
 * a throwaway ini file and puts the old value back afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DalleRex.CommonData;
using Valmebex.Logger;
using Valmebex.Logger.XiLog.HW.Properties;
using Valmebex.Logger.XiLog.HW.Sensors;
using Valmebex.Utilities;
using Xunit;
using AType = Valmebex.Logger.XiLog.HW.Sensors.AnalogueSensorType.AnalogueType;
using DType = Valmebex.Logger.XiLog.HW.Sensors.DigitalSensorType.DigitalType;

namespace Valmebex.Logger.XiLog.HW.Tests
{
    public class CatalogueTests
    {
        /// <summary>
        /// Turns each function into its ToString text, so assertions compare display strings rather
        /// than relying on how LoggingFunctionType objects compare for equality.
        /// </summary>
        static string[] Names(IEnumerable<LoggingFunctionType> funcs)
        {
            return funcs.Select(f => f.ToString()).ToArray();
        }

        /// <summary>
        /// Wraps each enum value in a LoggingFunctionType before taking its text, so an expected
        /// list of plain enum values compares directly with what GetLoggingFunctions returns.
        /// </summary>
        static string[] Names(params LoggingFunctionEnum[] funcs)
        {
            return Names(funcs.Select(f => new LoggingFunctionType(f)));
        }

        /// <summary>Runs the action with settings in a fresh file holding the given text (null: no file).</summary>
        static void WithSettings(string ini, Action action)
        {
            // The previous value is kept so finally can restore it; if it was null, setting null
            // back removes the variable again.
            string old = Environment.GetEnvironmentVariable("VALMEBEX_CONFIG");
            // A new Guid in the name keeps repeated runs from ever reading a file left by another
            // run.
            string path = Path.Combine(Path.GetTempPath(), "xilog-catalogue-" + Guid.NewGuid() + ".ini");
            // With a null ini no file is written, so the code under test sees a path that does not
            // exist and must fall back to its defaults.
            if (ini != null)
                File.WriteAllText(path, ini);
            Environment.SetEnvironmentVariable("VALMEBEX_CONFIG", path);
            try { action(); }
            finally
            {
                Environment.SetEnvironmentVariable("VALMEBEX_CONFIG", old);
                // File.Delete does not throw for a missing file, so the null-ini case cleans up
                // without a check.
                File.Delete(path);
            }
        }

        [Fact]
        public void AnalogueCatalogueLooksUpByIndexAndNameAndEnumeratesByName()
        {
            AnalogueSensors all = AnalogueSensors.Instance;
            List<Sensor> list = all.Cast<Sensor>().ToList();

            // The expected indices are -1, 0 to 15, 19 to 24 and 26, which makes 24 entries.
            // Indices 16, 17, 18 and 25 belong to no entry. They are sorted here because the
            // catalogue enumerates by name, not by index.
            int[] expected = new[] { -1 }.Concat(Enumerable.Range(0, 16)).Concat(Enumerable.Range(19, 6)).Concat(new[] { 26 }).ToArray();
            Assert.Equal(expected, list.Select(s => s.Index).OrderBy(i => i));
            foreach (Sensor s in list)
            {
                Assert.Same(s, all.LookUp(s.Index));
                Assert.Same(s, all.LookUp(s.Name));
            }
            // Each neighbouring pair must be in string.Compare order, which shows that enumeration
            // is sorted by name; the pair's names go into the failure message.
            for (int i = 1; i < list.Count; i++)
                Assert.True(string.Compare(list[i - 1].Name, list[i].Name) <= 0, list[i - 1].Name + " / " + list[i].Name);

            // 25 is not the index of any entry, yet it must resolve to the same object as the
            // Transducer_10Bar constant, while 18 gives null.
            Assert.Same(all.LookUp(AnalogueSensors.Transducer_10Bar), all.LookUp(25));
            Assert.Null(all.LookUp(18));
            Assert.Equal("35 mbar transducer", all.LookUp(AnalogueSensors.Transducer_35mBar).Name);

            // Index -1 is the "No sensor" entry, and its type must be NO_SENSOR.
            AnalogueSensor none = (AnalogueSensor)all.LookUp(-1);
            Assert.Equal("No sensor", none.Name);
            Assert.Equal(AType.NO_SENSOR, ((AnalogueSensorType)none.SensorType).SensorType);
        }

        [Fact]
        public void DigitalCatalogueHoldsTableDefaultAndCustomSensors()
        {
            DigitalSensors all = DigitalSensors.Instance;
            List<DigitalSensor> list = all.Cast<DigitalSensor>().ToList();
            foreach (DigitalSensor s in list)
            {
                Assert.Same(s, all.LookUp(s.Index));
                Assert.Same(s, all.LookUp(s.Name));
            }
            // 34 entries in all. The name-order check stops short of the last two because
            // No_Sensor and Custom come after the sorted table, in that order.
            Assert.Equal(34, list.Count);
            for (int i = 1; i < list.Count - 2; i++)
                Assert.True(string.Compare(list[i - 1].Name, list[i].Name) <= 0);
            Assert.Equal(new[] { DigitalSensors.No_Sensor, DigitalSensors.Custom }, list.Skip(list.Count - 2).Select(s => s.Index));

            // A lookup by display name. The rain gauge entry must be a range gauge and default to
            // the 2-minute rain / rain-per-hour function.
            DigitalSensor rain = (DigitalSensor)all.LookUp("Rain gauge");
            Assert.Equal(DigitalSensors.RainGauge, rain.Index);
            Assert.True(rain.IsRangeGauge);
            Assert.Equal(LoggingFunctionEnum.logging_function_rain_2min_rain_hr, rain.DefLoggingFunction);

            // The Custom entry defaults to the 1-minute standard function and an FCal of 10. Its
            // offered factors are exactly 1, 10 and 100.
            DigitalSensor custom = (DigitalSensor)all.LookUp(DigitalSensors.Custom);
            Assert.True(custom.IsCustom);
            Assert.Equal("Custom", custom.Name);
            Assert.Equal(LoggingFunctionEnum.logging_function_standard_1min, custom.DefLoggingFunction);
            Assert.Equal(10f, custom.DefaultFCal);
            Assert.Equal(new[] { 1f, 10, 100 }, custom.FCals.OrderBy(f => f));

            // "No sensor" is not custom, has the NONE function and offers no factors at all.
            DigitalSensor none = (DigitalSensor)all.LookUp(DigitalSensors.No_Sensor);
            Assert.Equal("No sensor", none.Name);
            Assert.False(none.IsCustom);
            Assert.Equal(LoggingFunctionEnum.NONE, none.DefLoggingFunction);
            Assert.Empty(none.FCals);
            Assert.Equal(DType.NO_SENSOR, ((DigitalSensorType)none.SensorType).SensorType);

            // FCals: distinct non-zero factors, wherever the zeros are
            Assert.Equal(new[] { 0.01f, 0.05f, 0.1f, 2, 10, 100 },
                ((DigitalSensor)all.LookUp(DigitalSensors.SchlumbergerModelTLOS)).FCals.OrderBy(f => f));
            // Worked example: the table {1.5, 0, 1.5, 2, 0, 0, 0} loses its zeros and its second
            // 1.5, which leaves {1.5, 2}.
            DigitalSensor twice = new DigitalSensor(1, "x", DType.SENSOR_TYPE_1, false, false, new[] { 1.5f, 0, 1.5f, 2, 0, 0, 0 }, 10);
            Assert.Equal(new[] { 1.5f, 2 }, twice.FCals.OrderBy(f => f));

            // Exactly two entries are combination meters, and they are the two combination-meter
            // constants.
            Assert.Equal(new[] { DigitalSensors.KentCombinationMeter, DigitalSensors.CombinationMeter },
                list.Where(s => s.IsCombinationMeter).Select(s => s.Index).OrderBy(i => i));
        }

        [Fact]
        public void SensorTypesLookUpByEnumIntAndNameWithDisplayNames()
        {
            // A type can be looked up by enum value, by int (3 is CURRENT) or by the exact enum
            // identifier. The name match is case-sensitive, so "Current" gives null, and an int
            // with no type, such as 9, also gives null.
            Assert.Equal(AType.CURRENT, AnalogueSensorTypes.LookUp(AType.CURRENT).SensorType);
            Assert.Equal(AType.CURRENT, AnalogueSensorTypes.LookUp(3).SensorType);
            Assert.Equal(AType.CURRENT, AnalogueSensorTypes.LookUp("CURRENT").SensorType);
            Assert.Null(AnalogueSensorTypes.LookUp("Current"));
            Assert.Null(AnalogueSensorTypes.LookUp(9));

            Assert.Equal(DType.SENSOR_TYPE_8, DigitalSensorTypes.LookUp(DType.SENSOR_TYPE_8).SensorType);
            Assert.Equal(DType.SENSOR_TYPE_8, DigitalSensorTypes.LookUp(8).SensorType);
            Assert.Equal(DType.SENSOR_TYPE_8, DigitalSensorTypes.LookUp("SENSOR_TYPE_8").SensorType);
            // 5 is not a digital type. Only types 9 and 10 are rain types, and GetRainTypes
            // returns them in that order.
            Assert.Null(DigitalSensorTypes.LookUp(5));
            Assert.True(DigitalSensorTypes.LookUp(10).IsRainType);
            Assert.False(DigitalSensorTypes.LookUp(DType.SENSOR_TYPE_8).IsRainType);
            Assert.Equal(new[] { DType.SENSOR_TYPE_9, DType.SENSOR_TYPE_10 }, DigitalSensorTypes.GetRainTypes().Select(t => t.SensorType).ToArray());

            // Display names come from the resources, else the enum name
            Assert.Equal("Voltage", AnalogueSensorTypes.LookUp(AType.VOLTAGE).ToString());
            // 7 has no enum name, so neither a resource nor an identifier exists for it and the
            // text is its digits.
            Assert.Equal("7", new AnalogueSensorType((AType)7).ToString());
            DigitalSensorType rain = DigitalSensorTypes.LookUp(DType.SENSOR_TYPE_9);
            Assert.Equal("Sensor type 9 (rain)", rain.ToString());
            // Name keeps the enum identifier, while ToString gives the resource display text.
            Assert.Equal("SENSOR_TYPE_9", rain.Name);
            Assert.Equal("5", new DigitalSensorType((DType)5).ToString());
        }

        [Fact]
        public void ChannelSetSensorCopiesValuesAndOffersFunctionsAndUnits()
        {
            XiLogProperties xilog = new XiLogProperties("XiLog 1A1D");
            AnalogueChannelProperties a = xilog.AnalogueChannels[0];
            DigitalChannelProperties d = xilog.DigitalChannels[0];
            // Clearing first means the dirty checks below count only what SetSensor changes.
            xilog.ClearDirtyFlags();
            Assert.False(xilog.IsDirty);

            // SetSensor takes the catalogue name. For the 4–20 mA sensor, base, span, sensitivity
            // and zero offset become 0, 100, 20 and 4. Four values change, yet TotalDirty must be
            // 1.
            a.SetSensor(AnalogueSensors.Instance.LookUp(AnalogueSensors.Current_4_20mA).Name);
            Assert.Equal(AnalogueSensors.Current_4_20mA, a.Sensor.Index);
            Assert.Equal(new float[] { 0, 100, 20, 4 }, new[] { a.BaseValue, a.Span, a.Sensitivity, a.ZeroOffset });
            Assert.True(xilog.IsDirty);
            Assert.Equal(1, a.TotalDirty);
            // A second sensor replaces all four values (3 bar transducer: 0, 3, 100, 0) and also
            // switches the channel's type to TRANSDUCER.
            a.SetSensor(AnalogueSensors.Instance.LookUp(AnalogueSensors.Transducer_3Bar).Name);
            Assert.Equal(new float[] { 0, 3, 100, 0 }, new[] { a.BaseValue, a.Span, a.Sensitivity, a.ZeroOffset });
            Assert.Equal(AType.TRANSDUCER, ((AnalogueSensorType)a.SensorType).SensorType);

            xilog.ClearDirtyFlags();
            // A combination meter sets both factors to 10 and makes factor B available. It again
            // counts as one dirty change after the clear.
            d.SetSensor(DigitalSensors.Instance.LookUp(DigitalSensors.CombinationMeter).Name);
            Assert.Equal(DigitalSensors.CombinationMeter, d.Sensor.Index);
            Assert.Equal(10f, d.FCAL_A);
            Assert.Equal(10f, d.FCAL_B);
            Assert.True(d.IsFCAL_B_Available);
            Assert.Equal(1, d.TotalDirty);

            // Logging functions by sensor type
            Assert.Equal(Names(LoggingFunctionEnum.LEVEL_LOGGING, LoggingFunctionEnum.FLOW_LOGGING),
                Names(a.GetLoggingFunctions(AnalogueSensorTypes.LookUp(AType.TRANSDUCER))));
            // Voltage and current channels offer every LoggingFunctionEnum value except
            // NO_FUNCTION, BIT_LOGGER and the two tank functions. They come in the order
            // Enum.GetValues gives, which Except keeps. A transducer offers only level and flow,
            // and NO_SENSOR offers only NO_FUNCTION.
            LoggingFunctionEnum[] all = Enum.GetValues(typeof(LoggingFunctionEnum)).Cast<LoggingFunctionEnum>()
                .Except(new[] { LoggingFunctionEnum.NO_FUNCTION, LoggingFunctionEnum.BIT_LOGGER, LoggingFunctionEnum.TANK_POSITION_LOGGING, LoggingFunctionEnum.TANK_VOLUME_LOGGING }).ToArray();
            Assert.Equal(Names(all), Names(a.GetLoggingFunctions(AnalogueSensorTypes.LookUp(AType.VOLTAGE))));
            Assert.Equal(Names(all), Names(a.GetLoggingFunctions(AnalogueSensorTypes.LookUp(AType.CURRENT))));
            Assert.Equal(Names(LoggingFunctionEnum.NO_FUNCTION), Names(a.GetLoggingFunctions(AnalogueSensorTypes.LookUp(AType.NO_SENSOR))));
            // The digital channel's current type offers only RAW_VALUES.
            Assert.Equal(Names(LoggingFunctionEnum.RAW_VALUES), Names(d.GetLoggingFunctions(d.SensorType)));

            // Units
            Assert.Equal(new[] { DataUnitsEnum.Count }, d.GetDataUnits(LoggingFunctionEnum.Energy).Select(u => u.DataUnitsEnum).ToArray());
            // The 5 V sensor's units must come in exactly this order. The channel's current
            // sensor, the 3 bar transducer set above, offers four.
            Assert.Equal(new[] { DataUnitsEnum.PRESSURE_BAR, DataUnitsEnum.Kilo_Pascal, DataUnitsEnum.MegaPascal, DataUnitsEnum.PSI, DataUnitsEnum.Milliamps },
                AnalogueSensors.Instance.LookUp(AnalogueSensors.Voltage_5Vmax).GetDataUnits().Select(u => u.DataUnitsEnum).ToArray());
            Assert.Equal(4, a.Sensor.GetDataUnits().Length);

            // Assigning the Default unit resolves to the function's own unit: FLOW_LOGGING gives
            // litres per second, while NO_FUNCTION leaves it Default.
            a.LoggingFunction = LoggingFunctionEnum.FLOW_LOGGING;
            a.Units = new DataUnit(DataUnitsEnum.Default);
            Assert.Equal(DataUnitsEnum.LitresPerSecond, a.Units.DataUnitsEnum);
            a.LoggingFunction = LoggingFunctionEnum.NO_FUNCTION;
            a.Units = new DataUnit(DataUnitsEnum.Default);
            Assert.Equal(DataUnitsEnum.Default, a.Units.DataUnitsEnum);

            // Unit texts: transducer overrides three fields, voltage takes the channel unit and volts
            string bv = "b", sp = "s", se = "k", zo = "z";
            // The ref strings start as "b", "s", "k" and "z", so any that keeps its letter shows a
            // field the sensor type does not set. For a transducer, only the zero-offset text
            // survives.
            a.GetUnitsText(AnalogueSensorTypes.LookUp(AType.TRANSDUCER), ref bv, ref sp, ref se, ref zo);
            Assert.Equal(new[] { XiLogLogger.GetResourceString("srMetresAbrev"), XiLogLogger.GetResourceString("srBar"), XiLogLogger.GetResourceString("srMilliVoltsAtTenVolts"), "z" },
                new[] { bv, sp, se, zo });
            // With kPa as the channel unit, the voltage type uses "kPa" for both base and span.
            a.Units = new DataUnit(DataUnitsEnum.Kilo_Pascal);
            a.GetUnitsText(AnalogueSensorTypes.LookUp(AType.VOLTAGE), ref bv, ref sp, ref se, ref zo);
            Assert.Equal(new[] { "kPa", "kPa", XiLogLogger.GetResourceString("srMilliVoltsAtTenVolts"), XiLogLogger.GetResourceString("srVolts") },
                new[] { bv, sp, se, zo });
        }

        [Fact]
        public void CheckSensorTypeListRemovesRainTypesForCustomAndAddsThemOnceOtherwise()
        {
            using (ComboBox combo = new ComboBox())
            {
                // The combo starts with every digital type, so count is the full list.
                foreach (DigitalSensorType t in new DigitalSensorTypes())
                    combo.Items.Add(t);
                int count = combo.Items.Count;

                // For the custom sensor both rain types are removed, which leaves count − 2 items
                // and no rain type.
                DigitalChannelProperties.CheckSensorTypeList((DigitalSensor)DigitalSensors.Instance.LookUp(DigitalSensors.Custom), combo);
                Assert.Equal(count - 2, combo.Items.Count);
                Assert.DoesNotContain(combo.Items.Cast<DigitalSensorType>(), t => t.IsRainType);

                DigitalSensor meter = (DigitalSensor)DigitalSensors.Instance.LookUp(DigitalSensors.KentPSM);
                // Called twice for a non-custom sensor, the rain types come back once each, 9 then
                // 10, and the count returns to the full list.
                DigitalChannelProperties.CheckSensorTypeList(meter, combo);
                DigitalChannelProperties.CheckSensorTypeList(meter, combo);
                Assert.Equal(new[] { DType.SENSOR_TYPE_9, DType.SENSOR_TYPE_10 },
                    combo.Items.Cast<DigitalSensorType>().Where(t => t.IsRainType).Select(t => t.SensorType).ToArray());
                Assert.Equal(count, combo.Items.Count);
            }
        }

        [Fact]
        public void SettingsSaveAndLoadBackOrKeepTheirDefaults()
        {
            WithSettings(null, () =>
            {
                XiLogSettings s = new XiLogSettings();
                // Assert.Equal on object arrays compares boxed values, so Port must be a byte: a
                // boxed int 1 would not equal it. With no file every value is the default shown.
                Assert.Equal(new object[] { (byte)1, 50, 50, 10, @"\Program Files\Valmebex", @"\Program Files\Valmebex", @"\Program Files\Valmebex", false, false },
                    new object[] { s.Port, s.SendDelay, s.ReceiveDelay, s.Timeout, s.ImportPSSDir, s.WINSExportPath, s.AlarmsExportLocation, s.WINSExportEnabled, s.ExportAlarms });

                s.Port = 4; s.SendDelay = 70; s.ReceiveDelay = 80; s.Timeout = 25;
                s.ImportPSSDir = @"C:\pss"; s.WINSExportPath = @"C:\wins"; s.AlarmsExportLocation = @"C:\alarms";
                s.WINSExportEnabled = true; s.ExportAlarms = true;
                s.Save();

                // A second instance reads the file back, which proves Save wrote all nine values.
                XiLogSettings r = new XiLogSettings();
                Assert.Equal(new object[] { (byte)4, 70, 80, 25, @"C:\pss", @"C:\wins", @"C:\alarms", true, true },
                    new object[] { r.Port, r.SendDelay, r.ReceiveDelay, r.Timeout, r.ImportPSSDir, r.WINSExportPath, r.AlarmsExportLocation, r.WINSExportEnabled, r.ExportAlarms });
                // The alarms location is stored in section XiLog under the key
                // ExportAlarmsLocation, whose name differs from the property's.
                Assert.Equal(@"C:\alarms", new ConfigFile().GetString("XiLog", "ExportAlarmsLocation", null));
            });
        }

        /// <summary>
        /// GPRS_Email maps to Email and GSM maps to GSM. A null expectation means no file is
        /// written, and the call must then throw with the srErrSMSNotEnabled text.
        /// </summary>
        [Theory]
        [InlineData("[SMS]\nConnectionType=GPRS_Email\n", CommsType.Email)]
        [InlineData("[SMS]\nConnectionType=GSM\n", CommsType.GSM)]
        [InlineData(null, null)]
        public void SmsConnectionTypeChoosesEmailOrGsmElseThrows(string ini, CommsType? expected)
        {
            WithSettings(ini, () =>
            {
                if (expected != null)
                    Assert.Equal(expected, new XiLogSettings().GetGSMOrInternetCommunications());
                else
                    Assert.Equal(XiLogLogger.GetResourceString("srErrSMSNotEnabled"),
                        Assert.ThrowsAny<Exception>(() => new XiLogSettings().GetGSMOrInternetCommunications()).Message);
            });
        }
    }
}
