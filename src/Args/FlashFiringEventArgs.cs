/*
 * Holds the integers parsed from a text logger response. ParseResponse converts each response
 * parameter, in order, into the fixed Values array, which callers then read.
 */
using System;
using Valmebex.Logger;
using Valmebex.Logger.Text;

namespace Valmebex.Logger.XiLog.HW.Args
{
	public class FlashFiringEventArgs:TextLoggerResponseEventArgs, ILoggerResponseEventArgs
	{
		/// <summary>
		/// Fixed at eight slots. Clear does nothing, so any slot not written by a parse keeps its
		/// earlier or zero value.
		/// </summary>
		int[] intValues = new int[8];

        public FlashFiringEventArgs()
            : base(null)
		{
		}

		public FlashFiringEventArgs(Valmebex.Logger.Text.TextLoggerResponseEventArgs obj) : base(obj)
		{
		}


		public int[] Values
		{
			get
			{
				return intValues;
			}
		}
		#region ILoggerResponseEventArgs Members

		void ILoggerResponseEventArgs.Clear()
		{
		}

		bool ILoggerResponseEventArgs.ParseResponse(LoggerResponseEventArgs objLoggerResponseEventArgs, Logger objLogger)
		{
			bool blnRet = true;

            TextLoggerResponseEventArgs objArgs = objLoggerResponseEventArgs as TextLoggerResponseEventArgs;

			try
			{
				int i = 0;
				foreach(string strValue in objArgs.Parameters)
				{
					// Convert.ToInt32 throws on non-numeric text, and a ninth parameter falls
					// outside the array. Either error lands in the catch below.
					intValues[i] = Convert.ToInt32(strValue);
					i++;
				}
			}
			catch(Exception ex)
			{
				blnRet = false;
				// Rethrown with the raw response text appended, so the failing input shows in the
				// message.
				throw new Exception(ex.Message + "\r\n" + objArgs.TextResponse);
			}

			return blnRet;
		}
		#endregion
	}
}
