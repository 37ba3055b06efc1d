/*
 * Builds the text command strings sent to the logger. Each command is a short mnemonic from the
 * constants below, optionally followed by "=" and parameters. Most commands pass through
 * AddDestinationBoardSuffix, which inserts a numeric board id just before the first "=". The
 * DestinationBoard field is shared state: the board-taking memory-command overloads store a board
 * there and then call the matching override, which reads it. AddDestinationBoardSuffix resets the
 * field to Ignore after every use, so a stored board applies to one command only. Because of this,
 * storing a board and building the command must not be interleaved with other calls on the same
 * builder.
 */
using System;
using System.Globalization;
using DalleRex.CommonLib;
using Valmebex.Logger.XiLog.HW.Args;
using Valmebex.Logger.XiLog.HW.Properties;
using Valmebex.Logger.Text;
namespace Valmebex.Logger.XiLog.HW
{
   class XiLogLoggerCommandBuilder : XiLogBaseLoggerCommandBuilder
   {
      #region Constants
      public const string XC_READ_ALL = "RDA";
      public const string XC_MAIN_BATTERY_COUNTS = "MBC"; // Queries main battery switching counter.
      public const string XC_AUX_BATTERY_COUNTS = "ABC"; // Queries aux battery switching counter.
      public const string XC_FLOW_TOTAL = "FT";
      public const string XC_ALARM = "ALARM"; // Used for changing the output state of a given event (i.e. the alarm)
      public const string XC_ANALOGUE_VALUE = "AVAL";
      public const string XC_AUTO_CALIBRATION = "ACAL";
      public const string XC_ANALOGUE_CHANNEL_CONFIG = "CCA";
      public const string XC_DIGITAL_CHANNEL_CONFIG = "CCD";
      public const string XC_AUTOZERO_V3pt1 = "ACCNF";
      public const string XC_HOST_NUMBER = "HN";
      public const string XC_STANDBY = "SS";
      public const string XC_EVENT_WINDOW = "DES";
      public const string XC_ALARM_STANDBY = "SDAA";
      public const string XC_ALARM_NUMBER = "AN";
      public const string XC_DAILY_EVENT_TRIGGER = "ET";
      public const string XC_WINDOWED_EVENT_TRIGGER = "DET";
      public const string XC_GDP = "GDP";
      public const string XC_RDRF = "RDRF";
      public const string XC_RDRP = "RDRP";
      public const string XC_TC = "TC";
      public const string XC_BLANK = "BLANK";
      public const string XC_FLASH_FIRING_TABLE = "FFT";
      #endregion

      #region Properties

      /// <summary>
      /// Read by the EE and RAM memory-command overrides. Every AddDestinationBoardSuffix call
      /// resets it to Ignore, including calls made by unrelated commands. Until the first reset it
      /// holds the enum's default value.
      /// </summary>
      public BoardProperties.BoardType DestinationBoard;

      /// <summary>
      /// The "as" cast gives null if the base Logger is some other type. The channel-config setters
      /// pass this value to GetParameters.
      /// </summary>
      public XiLogLogger XiLogLogger { get { return Logger as XiLogLogger; } }

      /// <summary>
      /// Supplies the NumberFormat used for the battery-fail voltages. The decimal separator
      /// therefore follows this conversion rather than the thread's current culture.
      /// </summary>
      LanguageConversion language = new LanguageConversion();

      #endregion

      #region Constructors

      public XiLogLoggerCommandBuilder(XiLogLogger objLogger)
         : base(objLogger)
      {
      }

      #endregion

      #region QueryCommand

      /// <summary>
      /// Virtual, and returns the literal mnemonic instead of a constant.
      /// SetBatteryFailVoltsCommand sends the same "BFV" with two values.
      /// </summary>
      public virtual string QueryBatteryFailVoltsCommand()
      {
         return "BFV";
      }

      public string QueryAuxBatteryCountsCommand()
      {
         return XC_AUX_BATTERY_COUNTS;
      }

      /// <summary>
      /// Stores the board in the shared field, then casts the XiLog address enum to the base enum.
      /// The override reads the field to add the suffix, and the suffix call clears it again.
      /// </summary>
      public string QueryEEMemoryCommand(BoardProperties.BoardType eDestinationBoard, XiLogEEMemoryLocations eAddress, int iDataLength)
      {
         DestinationBoard = eDestinationBoard; // This is added in the AddDestinationBoardSuffix to the winkie query string
         return QueryEEMemoryCommand((LoggerEEMemoryLocations)eAddress, iDataLength);
      }

      /// <summary>
      /// When called directly, this uses whatever DestinationBoard holds. After any earlier suffix
      /// call that is Ignore, so the command gets no board id.
      /// </summary>
      public override string QueryEEMemoryCommand(LoggerEEMemoryLocations eAddress, int iDataLength)
      {
         return AddDestinationBoardSuffix(base.QueryEEMemoryCommand(eAddress, iDataLength), DestinationBoard);
      }

      /// <summary>
      /// With no "=" in the command, the suffix is appended at the end. A board whose integer value
      /// is 2 gives "FT2", and Ignore gives plain "FT".
      /// </summary>
      public string QueryFlowTotalCommand(BoardProperties.BoardType eDestinationBoard)
      {
         return AddDestinationBoardSuffix(XC_FLOW_TOTAL, eDestinationBoard);
      }

      public string QueryMainBatteryCountsCommand()
      {
         return XC_MAIN_BATTERY_COUNTS;
      }

      public override string QueryRAMMemoryCommand(uint iAddress, int iDataLength, int iRAMPage)
      {
         return AddDestinationBoardSuffix(base.QueryRAMMemoryCommand(iAddress, iDataLength, iRAMPage), DestinationBoard);
      }

      public string QueryReadAllValuesCommand(BoardProperties.BoardType a_enDestinationBoardType)
      {
         return AddDestinationBoardSuffix(XC_READ_ALL, a_enDestinationBoardType);
      }
      /// This is for 3.1 or earlier Winkies
      public string QueryAutoZero3pt1orEarlier(BoardProperties.BoardType a_enDestinationBoardType)
      {
         // Returns "ACCNF" plus the suffix. The later variant below sends the same "ACAL" string
         // as GetQueryAutoCalibrationCommand.
         return AddDestinationBoardSuffix(XC_AUTOZERO_V3pt1, a_enDestinationBoardType);
      }

      public string QueryAutoZeroLaterThan3pt1(BoardProperties.BoardType a_enDestinationBoardType)
      {
         return AddDestinationBoardSuffix(XC_AUTO_CALIBRATION, a_enDestinationBoardType);
      }

      public string QueryDigitalChannelConfigCommand(BoardProperties.BoardType eDestinationBoardType)
      {
         return AddDestinationBoardSuffix(XC_DIGITAL_CHANNEL_CONFIG, eDestinationBoardType);
      }

      public string GetQueryAnalogueValueCommand(BoardProperties.BoardType a_enDestinationBoardType)
      {
         return AddDestinationBoardSuffix(XC_ANALOGUE_VALUE, a_enDestinationBoardType);
      }

      public string GetQueryAutoCalibrationCommand(BoardProperties.BoardType a_enDestinationBoardType)
      {
         return AddDestinationBoardSuffix(XC_AUTO_CALIBRATION, a_enDestinationBoardType);
      }

      public string GetQueryAnalogueChannelConfigCommand(BoardProperties.BoardType a_enDestinationBoardType)
      {
         return AddDestinationBoardSuffix(XC_ANALOGUE_CHANNEL_CONFIG, a_enDestinationBoardType);
      }

      public string GetHostNumber(int number)
      {
         // The index is appended straight after the mnemonic with no "=", so index 3 gives the
         // query "HN3". SetHostNumber adds the quoted value after the index.
         return string.Format("{0}{1}", XC_HOST_NUMBER, number);
      }

      public string GetFlashFiringTable()
      {
         return XC_FLASH_FIRING_TABLE;
      }

      public string GetStandby()
      {
         return XC_STANDBY;
      }

      public string GetAlarmStandby()
      {
         return XC_ALARM_STANDBY;
      }

      public string GetAlarmPhoneNumber(int number)
      {
         return string.Format("{0}{1}", XC_ALARM_NUMBER, number);
      }

      public string GetEventWindow()
      {
         return XC_EVENT_WINDOW;
      }

      public string GetDailyEventTrigger(bool IsAnalogue, BoardProperties.BoardType board)
      {
         // "A" selects analogue and "D" digital. Analogue on a board with value 1 yields "ETA1".
         string strCommand = string.Format("{0}{1}", XC_DAILY_EVENT_TRIGGER, IsAnalogue ? "A" : "D");
         return AddDestinationBoardSuffix(strCommand, board);
      }

      public string GetWindowedEventTrigger(bool IsAnalogue, BoardProperties.BoardType board)
      {
         string strCommand = string.Format("{0}{1}", XC_WINDOWED_EVENT_TRIGGER, IsAnalogue ? "A" : "D");
         return AddDestinationBoardSuffix(strCommand, board);
      }

      public string GetGDP(DateTime date)
      {
         // Builds each part separately as two zero-padded digits, keeping only the last two digits
         // of the year. The separator is therefore always "/", whatever the culture. This overload
         // adds no board suffix.
         string day = date.Day.ToString("00");
         string month = date.Month.ToString("00");
         int year = date.Year % 100;
         string Year = year.ToString("00");
         string _date = day + "/" + month + "/" + Year;
         return string.Format("{0}={1}", XC_GDP, _date);
      }

      /// <summary>
      /// Gets the formatted GDP command (with valid board destination suffix) which can be sent to the logger.
      /// </summary>
      /// <param name="a_enboard">The enboard.</param>
      /// <param name="a_objDateTime">The obj date time.</param>
      /// <returns></returns>
      public string GetGDP(BoardProperties.BoardType a_enboard, DateTime a_objDateTime)
      {
         // In a custom format string, "/" is the culture's date separator. InvariantCulture makes
         // it a literal "/". The suffix then lands before the "=", giving "GDP1=dd/MM/yy" for
         // board 1.
         string strDateParsed = a_objDateTime.ToString("dd/MM/yy", CultureInfo.InvariantCulture);
         string strCommand = string.Format("{0}={1}", XC_GDP, strDateParsed);
         return AddDestinationBoardSuffix(strCommand, a_enboard);
      }

      public string GetRDR(BoardProperties.BoardType a_enboard, DateTime a_objdateTime, bool Pressure)
      {
         string _date = TextLoggerParameter(a_objdateTime, "dd/MM/yy");
         // Pressure true selects "RDRP" and false selects "RDRF". The board suffix goes between
         // this mnemonic and "=".
         string strCommand = string.Format("{0}={1}", Pressure ? XC_RDRP : XC_RDRF, _date);
         return AddDestinationBoardSuffix(strCommand, a_enboard);
      }

      #endregion

      #region SetCommand

      public string SetFlashFiringTable(int Index, int Value)
      {
         // No board suffix is added. Index 3 with value 120 gives "FFT=3,120".
         return string.Format("{0}={1},{2}", XC_FLASH_FIRING_TABLE, Index, Value);
      }

      public string SetHostNumber(int number, string phoneNumber)
      {
         // The value is wrapped in double quotes after the index. Number 2 with "0123" gives
         // HN2="0123".
         return string.Format("{0}{1}=\"{2}\"", XC_HOST_NUMBER, number, phoneNumber);
      }

      public string SetStandby(string parameters)
      {
         return string.Format("{0}={1}", XC_STANDBY, parameters);
      }

      public string SetAlarmStandby(int minutes)
      {
         // Minutes are sent as a plain integer with no board suffix, for example "SDAA=15".
         return string.Format("{0}={1}", XC_ALARM_STANDBY, minutes.ToString());
      }

      public string SetEventWindow(string parameters)
      {
         return string.Format("{0}={1}", XC_EVENT_WINDOW, parameters);
      }

      public string BlankLogger()
      {
         return XC_BLANK;
      }

      public string SetAlarmNumber(int number, string phoneNumber)
      {
         return string.Format("{0}{1}=\"{2}\"", XC_ALARM_NUMBER, number.ToString(), phoneNumber);
      }

      public virtual string SetBatteryFailVoltsCommand(double dMainBatteryFailVoltage, double dAuxBatteryFailVoltage)
      {
         // The comma separates the main and aux voltages. Each voltage is formatted with the
         // language number format, which is why that format must not use a comma as its decimal
         // separator.
         return string.Format("{0}={1},{2}", "BFV", dMainBatteryFailVoltage.ToString(language.NumberFormat), dAuxBatteryFailVoltage.ToString(language.NumberFormat));
      }

      public override string ResetCommand()
      {
         // Include the transmit prefix in the reset command.
         return base.ResetCommand() + (Logger as ITextLogger).LoggerTransmitPrefix;
      }

      /// <summary>
      /// Same store-then-delegate pattern as the EE query. The override appends the suffix and
      /// resets the field.
      /// </summary>
      public string SetEEMemoryCommand(BoardProperties.BoardType eDestinationBoard, XiLogEEMemoryLocations eAddress, int iDataLength, byte[] arData)
      {
         DestinationBoard = eDestinationBoard; // This is added in the AddDestinationBoardSuffix to the winkie query string
         return SetEEMemoryCommand((LoggerEEMemoryLocations)eAddress, iDataLength, arData);
      }

      public override string SetEEMemoryCommand(LoggerEEMemoryLocations eAddress, int iDataLength, byte[] arData)
      {
         return AddDestinationBoardSuffix(base.SetEEMemoryCommand(eAddress, iDataLength, arData), DestinationBoard);
      }

      /// <summary>
      /// Stores the board for the RAM override, which reads it and then clears it through the
      /// suffix call.
      /// </summary>
      public string SetRAMMemoryCommand(BoardProperties.BoardType eDestinationBoard, uint iAddress, int iDataLength, int iRAMPage, byte[] arData)
      {
         DestinationBoard = eDestinationBoard; // This is added in the AddDestinationBoardSuffix to the winkie query string
         return SetRAMMemoryCommand(iAddress, iDataLength, iRAMPage, arData);
      }

      public override string SetRAMMemoryCommand(uint iAddress, int iDataLength, int iRAMPage, byte[] arData)
      {
         return AddDestinationBoardSuffix(base.SetRAMMemoryCommand(iAddress, iDataLength, iRAMPage, arData), DestinationBoard);
      }

      public virtual string SetAutoCalibration(bool bActive)
      {
         // Sends 1 or 0 with no board suffix, unlike the auto-calibration query commands.
         return string.Format("{0}={1}", XC_AUTO_CALIBRATION, bActive ? 1 : 0);
      }

      public string SetFlowTotalCommand(BoardProperties.BoardType eDestinationBoard, int iValue)
      {
         // The suffix goes before the "=", so board 1 with value 500 gives "FT1=500".
         return AddDestinationBoardSuffix(string.Format("{0}={1}", XC_FLOW_TOTAL, iValue), eDestinationBoard);
      }

      public string SetDigitalChannelConfigCommand(BoardProperties.BoardType eBoardNum, DigitalChannelArgs response)
      {
         string strConfig = response.GetParameters(XiLogLogger);

         // An empty configuration returns "" before any suffix call. DestinationBoard is therefore
         // left unchanged in that case.
         if (strConfig.Length == 0)
            return "";

         // The suffix is added to the bare "CCD" mnemonic, and GetParameters' text is appended
         // directly with no "=" inserted here.
         string strCommand = AddDestinationBoardSuffix(XC_DIGITAL_CHANNEL_CONFIG, eBoardNum);
         strCommand += strConfig;

         return strCommand;
      }

      public string SetAnalogueChannelConfigCommand(AnalogueChannelArgs objAnalogueChannelConfigResponseEventArgs, BoardProperties.BoardType eDestinationBoard)
      {
         string strConfig = objAnalogueChannelConfigResponseEventArgs.GetParameters(XiLogLogger);

         if (strConfig.Length == 0)
            return "";

         // The suffix is inserted before the first "=", which is the one right after "CCA". Board
         // 1 therefore gives "CCA1=" followed by the configuration.
         return AddDestinationBoardSuffix(string.Format("{0}={1}", XC_ANALOGUE_CHANNEL_CONFIG, strConfig), eDestinationBoard);
      }

      public string SetDailyEventTrigger(BoardProperties.BoardType board, bool IsAnalogue, Triggers triggers)
      {
         return SetEventTrigger(board, XC_DAILY_EVENT_TRIGGER, IsAnalogue ? "A" : "D", triggers);
      }

      public string SetWindowedEventTrigger(BoardProperties.BoardType board, bool IsAnalogue, Triggers triggers)
      {
         return SetEventTrigger(board, XC_WINDOWED_EVENT_TRIGGER, IsAnalogue ? "A" : "D", triggers);
      }

      private string SetEventTrigger(BoardProperties.BoardType board, string xc_evt, string AorD, Triggers triggers)
      {
         // The suffix is added before the "=" is appended, so it sits right after the A/D letter.
         // For example, "DETA2=" is followed by the triggers' ToString text.
         string strCommand = AddDestinationBoardSuffix(string.Format("{0}{1}", xc_evt, AorD), board);
         strCommand += "=";
         strCommand += triggers.ToString();
         return strCommand;
      }

      #endregion

      protected string GetDestinationBoardSuffix(BoardProperties.BoardType eDestinationBoard)
      {
         // Any board other than Ignore becomes its integer value in decimal, so value 2 gives "2".
         // Ignore gives an empty suffix, which leaves the command unchanged.
         if (eDestinationBoard != BoardProperties.BoardType.Ignore)
            return ((int)eDestinationBoard).ToString();
         return "";
      }

      /// <summary>
      /// Adds the destination board suffix to a given logger command.
      /// </summary>
      /// <param name="strCommand">Original command to send to the logger.</param>
      /// <param name="eDestinationBoard">The destination board.</param>
      /// <returns>Command to send to the logger.</returns>
      public string AddDestinationBoardSuffix(string strCommand, BoardProperties.BoardType eDestinationBoard)
      {
         // Controller board Id (destination board Id) can be clean appended to the end of the command.
         // We need to skip over any '=' before destination board is appended.
         int iPos = strCommand.IndexOf('=');
         // With no "=", the suffix is appended at the end: "RDA" for board 1 becomes "RDA1". With
         // "FT=500" it becomes "FT1=500".
         if (iPos == -1)
            iPos = strCommand.Length;
         strCommand = strCommand.Insert(iPos, GetDestinationBoardSuffix(eDestinationBoard));

         // Clears the stored board so a later memory-command override that was not preceded by a
         // board-taking overload gets no suffix. This reset also happens on calls that were given
         // an explicit board.
         DestinationBoard = BoardProperties.BoardType.Ignore;
         return strCommand;
      }


   }
}
