/*
 * Builds the single shared catalogue of built-in analogue sensors: transducer, voltage and current
 * entries, each an AnalogueSensor with a fixed index, resource-string name, base value, span,
 * sensitivity, zero offset and default logging function. The private constructor fills the
 * inherited Sensors list and its index and name tables once, then sorts the list by name. Callers
 * reach it only through Instance. AnalogueSensor(int) copies an entry's values out of it, so a
 * sensor built that way does not share the catalogue object. Index 25 is folded into index 0 on
 * lookup.
 */
using Valmebex.Logger.XiLog.HW.Utilities;
using DalleRex.CommonData;
namespace Valmebex.Logger.XiLog.HW.Sensors
{
    using System;
    using DalleRex.CommonData;

    /// <summary>
    /// Analogue sensor collection
    /// </summary>
    public class AnalogueSensors : Sensors
    {
        // Index of Transducer Ranges
        public const int Transducer_10Bar = 0;
        /// <summary>
        /// The index constants become each entry's Index and are the keys LookUp(int) searches, not
        /// positions in the list; because the list is sorted by name, Get(i) and enumeration order
        /// do not follow these numbers.
        /// </summary>
        public const int Transducer_150mBar = 1;
        public const int Transducer_350mBar = 2;
        public const int Transducer_1Bar = 3;
        public const int Transducer_3Bar = 4;
        public const int Transducer_5Bar = 5;
        public const int Transducer_7Bar = 6;
        public const int Transducer_16Bar = 7;
        public const int Transducer_20Bar = 8;

        // Index of Voltage Rnages
        public const int Voltage_2Vmax = 9;
        public const int Voltage_5Vmax = 10;
        public const int Voltage_10Vmax = 11;

        // Index of Current Ranges
        public const int Current_0_10mA = 12;
        /// <summary>
        /// In the table below this is the only entry whose zero offset is neither -1 nor 0: it has
        /// 4, with a sensitivity of 20.
        /// </summary>
        public const int Current_4_20mA = 13;

        /// <summary>
        /// Numbering is not grouped by kind: the 25 and 60 bar transducers follow the current
        /// ranges, and further transducers start again at 19.
        /// </summary>
        public const int Transducer_25Bar = 14;
        public const int Transducer_60Bar = 15;

        // Index of Chlorine sensors
        private const int PrimeCense_1ptChlorine = 16;
        private const int PrimeCense_2ptChlorine = 17;

        /// <summary>
        /// No constant has the value 18, so LookUp(18) finds nothing and returns null.
        /// </summary>
        public const int Transducer_30Bar = 19;
        public const int Transducer_2Bar = 20;
        public const int Transducer_75mBar = 21;
        public const int Transducer_700mBar = 22;
        public const int Transducer_1_5Bar = 23;
        public const int Transducer_3_5Bar = 24;
        private const int Transducer_10Bar2 = 25;   // Historic. Not valid. Unable to remove due to historic logger issues
        /// <summary>
        /// The 35 mbar entry takes index 26, after the reserved 25 above.
        /// </summary>
        public const int Transducer_35mBar = 26;

        //
        // Array of sensor setting data
        // Base Value in Bar, Volts or mA
        // Span in Bar, Volts or mA
        // Sensitivity in mV/span
        // Zero Offset in mV (absolute - not in %span)
        object[] m_SensorSettings = new object[]{
					//Base Value	   Span		     Sensitivity     	 Zero Offset
			new AnalogueSensor(Transducer_10Bar,	XiLogRes.GetResourceString("sr10BarTrans"),
			    AnalogueSensorType.AnalogueType.TRANSDUCER,		0,			10,			100,		     -1, LoggingFunctionEnum.Energy),
			new AnalogueSensor(Transducer_150mBar,  XiLogRes.GetResourceString("sr150mBarTrans"), 
                AnalogueSensorType.AnalogueType.TRANSDUCER, 	0, 		.15f,		50,			     -1, LoggingFunctionEnum.InstantaneousAndTotaliser),
			new AnalogueSensor(Transducer_350mBar,	XiLogRes.GetResourceString("sr350mBarTrans"), 
                AnalogueSensorType.AnalogueType.TRANSDUCER, 	0, 		.35f,		100, 		     -1,LoggingFunctionEnum.InstantaneousAndTotaliser),
			new AnalogueSensor(Transducer_1Bar,		XiLogRes.GetResourceString("sr1BarTrans"), 
                AnalogueSensorType.AnalogueType.TRANSDUCER, 	0, 		  1,		100,		     -1, LoggingFunctionEnum.InstantaneousAndTotaliser),
			new AnalogueSensor(Transducer_3Bar, 	XiLogRes.GetResourceString("sr3BarTrans"),
                AnalogueSensorType.AnalogueType.TRANSDUCER,		0, 		  3,		100,		     -1, LoggingFunctionEnum.Energy),
			new AnalogueSensor(Transducer_5Bar,		XiLogRes.GetResourceString("sr5BarTrans"),
                AnalogueSensorType.AnalogueType.TRANSDUCER,		0, 		  5,		100, 		     -1, LoggingFunctionEnum.Energy),
			new AnalogueSensor(Transducer_7Bar, 	XiLogRes.GetResourceString("sr7BarTrans"),
                AnalogueSensorType.AnalogueType.TRANSDUCER,    	0, 	      7,		100, 		     -1, LoggingFunctionEnum.Energy),
			new AnalogueSensor(Transducer_16Bar,	XiLogRes.GetResourceString("sr16BarTrans"), 
                AnalogueSensorType.AnalogueType.TRANSDUCER, 	0, 	     16,		100,		     -1, LoggingFunctionEnum.Energy),
			new AnalogueSensor(Transducer_20Bar, 	XiLogRes.GetResourceString("sr20BarTrans"),
                AnalogueSensorType.AnalogueType.TRANSDUCER,     0, 	     20,		100, 		     -1, LoggingFunctionEnum.Energy),
			new AnalogueSensor(Voltage_2Vmax,		XiLogRes.GetResourceString("sr2VoltMax"), 
                AnalogueSensorType.AnalogueType.VOLTAGE, 	    0, 	    100,		  1, 			  0, LoggingFunctionEnum.Energy),
			new AnalogueSensor(Voltage_5Vmax,		XiLogRes.GetResourceString("sr5VoltMax"), 
                AnalogueSensorType.AnalogueType.VOLTAGE, 	    0, 	    100,		 69.8f, 			  0, LoggingFunctionEnum.Energy),
			new AnalogueSensor(Voltage_10Vmax,		XiLogRes.GetResourceString("sr10VoltMax"), 
                AnalogueSensorType.AnalogueType.VOLTAGE, 	    0, 	    100,		187, 			  0, LoggingFunctionEnum.Energy),
			new AnalogueSensor(Current_0_10mA,		XiLogRes.GetResourceString("srCurrent0to10ma"), 
                AnalogueSensorType.AnalogueType.CURRENT,        0, 		100,		 10, 		      0, LoggingFunctionEnum.Energy),
			new AnalogueSensor(Current_4_20mA,		XiLogRes.GetResourceString("srCurrent4to20ma"), 
                AnalogueSensorType.AnalogueType.CURRENT,   		0, 		100,		 20, 		      4, LoggingFunctionEnum.Energy),
			new AnalogueSensor(Transducer_25Bar, 	XiLogRes.GetResourceString("sr25BarTrans"),
                AnalogueSensorType.AnalogueType.TRANSDUCER, 	0, 		  25,		100,		     -1, LoggingFunctionEnum.Energy),
			new AnalogueSensor(Transducer_60Bar,	XiLogRes.GetResourceString("sr60BarTrans"), 
                AnalogueSensorType.AnalogueType.TRANSDUCER, 	0, 		  60,		100, 		     -1, LoggingFunctionEnum.Energy),
			new AnalogueSensor(Transducer_30Bar, 	XiLogRes.GetResourceString("sr30BarTrans"), 
                AnalogueSensorType.AnalogueType.TRANSDUCER, 	0, 		  30,		100, 		     -1, LoggingFunctionEnum.Energy),
			new AnalogueSensor(Transducer_2Bar, 	XiLogRes.GetResourceString("sr2BarTrans"), 
                AnalogueSensorType.AnalogueType.TRANSDUCER, 	0, 		  2,		100, 		     -1, LoggingFunctionEnum.Energy),
			new AnalogueSensor(Transducer_75mBar, 	XiLogRes.GetResourceString("sr75mBarTrans"), 
                AnalogueSensorType.AnalogueType.TRANSDUCER, 	0, 		.075f,		50, 		     -1, LoggingFunctionEnum.Energy),
			new AnalogueSensor(Transducer_700mBar, 	XiLogRes.GetResourceString("sr700mBarTrans"), 
                AnalogueSensorType.AnalogueType.TRANSDUCER, 	0, 		 .7f,	   	100, 		     -1, LoggingFunctionEnum.Energy),
			new AnalogueSensor(Transducer_1_5Bar, 	XiLogRes.GetResourceString("sr1.5BarTrans"), 
                AnalogueSensorType.AnalogueType.TRANSDUCER, 	0, 		 1.5f,   	100, 		     -1, LoggingFunctionEnum.Energy),
			new AnalogueSensor(Transducer_3_5Bar, 	XiLogRes.GetResourceString("sr3.5BarTrans"),
                AnalogueSensorType.AnalogueType.TRANSDUCER, 	0, 		 3.5f,		100, 		     -1, LoggingFunctionEnum.Energy),
			new AnalogueSensor(Transducer_35mBar, 	XiLogRes.GetResourceString("35mBarTrans"),
                   AnalogueSensorType.AnalogueType.TRANSDUCER,  0,      0.035f,     100,        -1,      LoggingFunctionEnum.Energy)
		};

        // Private constructor to initialise the data (add 'analogue sensor' data to the collection)
        private AnalogueSensors()
            : base()
        {
            // The 'No Sensor' entry comes from AnalogueSensor's default constructor with index -1,
            // so LookUp(-1) returns it; it is added before the table but is then sorted by name
            // along with the rest.
            this.Add(new AnalogueSensor());	// Add 'No Sensor'
            for (int i = 0; i < m_SensorSettings.Length; i++)
            {
                // Add records each entry in the list and in both lookup tables; a repeated Index
                // or Name would replace the earlier table entry while the list kept both.
                this.Add((Sensor)m_SensorSettings[i]);
            }
            // Sorting reorders only the list used by Get and enumeration; the index and name
            // tables keep pointing at the same objects, so LookUp results are unaffected.
            this.Sort(this.m_Sensors);
        }

        /// <summary>
        /// Created when the type is first initialised, so the whole table of AnalogueSensor objects
        /// and their resource-string names is built once and shared by every caller.
        /// </summary>
        private static AnalogueSensors m_Instance = new AnalogueSensors();

        public static AnalogueSensors Instance
        {
            get { return m_Instance; }
        }

        /// <summary>
        /// For example, LookUp(25) becomes LookUp(0) and returns the 10 bar entry. An unknown index
        /// returns null, and AnalogueSensor(int) then keeps its 'No Sensor' values because its Copy
        /// returns early on null. A found sensor is the catalogue's own object, not a copy.
        /// </summary>
        public override Sensor LookUp(int index)
        {
            if (index == AnalogueSensors.Transducer_10Bar2)  //10 Bar 2 no longer valid - use 10 Bar. Have to leave it here due to historic loggers
                index = Transducer_10Bar;

            return base.LookUp(index);
        }
    }
}
