using DalleRex.CommonLib;
using DalleRex.CommonData;
using Valmebex.Logger.XiLog.HW.Properties;
using Valmebex.Logger.Text;
namespace Valmebex.Logger.XiLog.HW.Args
{
   /// <summary>
   /// Event args for 'FT' command response.
   /// </summary>
   public class FlowTotalResponseEventArgs : TextLoggerResponseEventArgs, ILoggerResponseEventArgs
   {
      #region Private Fields
      /// <summary>
      /// Zero until a reply passes the error check; Clear returns it to zero.
      /// </summary>
      private int m_FlowTotal = 0;
      /// <summary>
      /// Defaults to Master until a parsed reply supplies the board.
      /// </summary>
      private BoardProperties.BoardType m_Board = BoardProperties.BoardType.Master;
      #endregion

      #region Constructors
      /// <summary>
      /// Initializes a new instance of the <see cref="FlowTotalResponseEventArgs"/> class.
      /// </summary>
      public FlowTotalResponseEventArgs()
         : base(null)
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="FlowTotalResponseEventArgs"/> class.
      /// </summary>
      /// <param name="obj">Source object to derive common values from.</param>
      public FlowTotalResponseEventArgs(TextLoggerResponseEventArgs obj)
         : base(obj)
      {
      }
      #endregion

      #region Public Properties
      /// <summary>
      /// Gets or sets the flow total value.
      /// </summary>
      /// <value>The flow total value.</value>
      public int FlowTotal
      {
         get { return m_FlowTotal; }
         set { m_FlowTotal = value; }
      }

      public BoardProperties.BoardType Board
      {
         get { return m_Board; }
      }
      #endregion
      #region ILoggerResponseEventArgs Members

      /// <summary>
      /// Parses the logger response.
      /// </summary>
      /// <returns>True if parsed correctly.</returns>
      bool ILoggerResponseEventArgs.ParseResponse(LoggerResponseEventArgs objLoggerResponseEventArgs, Logger objLogger)
      {
         bool bSuccessful = true;
         TextLoggerResponseEventArgs objTextLoggerResponseEventArgs = objLoggerResponseEventArgs as TextLoggerResponseEventArgs;
         if (objTextLoggerResponseEventArgs.Parameters.Length >= 1)
         {
            // Only the first parameter is checked and used; any extra parameters are ignored.
            LoggerResponseError eErr = (objLogger as TextLogger).CheckResponseForErrors(objTextLoggerResponseEventArgs.Parameters[0], false);

            if (eErr == LoggerResponseError.OK)
            {
               // int.Parse follows the current culture and throws on non-integer text or values
               // beyond the int range.
               FlowTotal = int.Parse(objTextLoggerResponseEventArgs.Parameters[0]);
            }

            // Board is taken from the full reply text and is updated even when the error check
            // fails, in which case FlowTotal keeps its earlier value.
            m_Board = BoardProperties.GetBoardType(objTextLoggerResponseEventArgs.TextResponse);
         }
         else
            throw new LoggerException(objTextLoggerResponseEventArgs.SiteDesc, XiLogRes.GetResourceString("srIncorrectCommandFormat"), objTextLoggerResponseEventArgs.Response);
         // A reply with no parameters throws instead of returning false, so this always returns
         // true.
         return bSuccessful;
      }

      /// <summary>
      /// Clears the data.
      /// </summary>
      void ILoggerResponseEventArgs.Clear()
      {
         FlowTotal = 0;
         m_Board = BoardProperties.BoardType.Master;
      }

      #endregion
   }
}
