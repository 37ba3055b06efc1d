/*
 * Holds the state of one logger board: its type, a flow total, the latest current-values snapshot
 * and at most one channel per channel type. Most reading properties forward to the current-values
 * object, so they change only when GetCurrentValues or the CurrentValues setter replaces it, and
 * they revert to a fresh object on Reset. GetFlowTotal and GetCurrentValues each call
 * CheckConnected on the logger before reading with this board's type.
 */
using System;
using System.Collections;
using DalleRex.CommonData;

namespace Valmebex.Logger.XiLog.HW.Properties
{
	public class BoardProperties
	{
		public enum BoardType
		{
			/// <summary>
			/// Ignore this Type
			/// </summary>
			Ignore = 0,
			/// <summary>
			/// MasterBoard
			/// </summary>
			Master = 1,
			/// <summary>
			/// SlaveBoard
			/// </summary>
			Slave = 2
		}

		private readonly BoardType m_BoardType;
		private int m_FlowTotal = 0;
		private string m_strFlowTotalDataUnits = "m³";
		private Args.LoggerCurrentValuesArgs m_CurrentValues = new Args.LoggerCurrentValuesArgs();
		/// <summary>
		/// Channels are found by linear search on ChannelType, and Add keeps only the first channel
		/// of each type.
		/// </summary>
		private ArrayList m_Channels = new ArrayList();

		public string Name
		{ get { return m_CurrentValues.Name; } }

		public Args.LoggerCurrentValuesArgs CurrentValues
		{
			get { return m_CurrentValues; }
			set { m_CurrentValues = value; }
		}

		public BoardType Board
		{
			get { return this.m_BoardType; }
		}

		/// <summary>
		/// Maps Ignore, Master and Slave to 0, 1 and 2, and any other enum value to 0, whereas
		/// Value returns the raw cast number.
		/// </summary>
		public int BoardNumber
		{
			get
			{
				switch (Board)
				{
					case BoardType.Ignore:
						return 0;
					case BoardType.Master:
						return 1;
					case BoardType.Slave:
						return 2;
					default:
						return 0;
				}
			}
		}

		public int FlowTotal
		{
			get { return m_FlowTotal; }
			set { this.m_FlowTotal = value; }
		}

		public string FlowTotalDataUnits
		{
			get { return this.m_strFlowTotalDataUnits; }
		}

		public string ID
		{
			get { return this.m_BoardType.ToString(); }
		}

		public double MainBattery
		{
			get { return m_CurrentValues.MainBattery; }
		}

		public string MainBatteryDataUnit
		{
			get { return m_CurrentValues.MainBatteryDataUnit; }
		}

		public double AuxBattery
		{
			get { return m_CurrentValues.AuxBattery; }
		}
		public string AuxBatteryDataUnit
		{
			get { return m_CurrentValues.AuxBatteryDataUnit; }
		}

		public int SignalStrength
		{
			get { return m_CurrentValues.SignalStrength; }
		}
		public string SignalStrengthDataUnit
		{
			get { return m_CurrentValues.SignalStrengthDataUnit; }
		}

		public string Values
		{
			get { return m_CurrentValues.ToString(); }
		}

		public double Flow
		{
			get { return m_CurrentValues.Flow; }
		}
		public string FlowDataUnit
		{
			get { return m_CurrentValues.FlowDataUnit; }
		}

		public double Pressure
		{
			get { return m_CurrentValues.Pressure; }
		}
		public string PressureDataUnit
		{
			get { return m_CurrentValues.PressureDataUnit; }
		}

		public string PressureDepthDescription
		{
			get { return m_CurrentValues.PressureDepthDescription; }
		}

		public BoardProperties(BoardType type)
		{
			this.m_BoardType = type;
		}

		/// <summary>
		/// Channels stay in place; only the flow total and the current values are reset.
		/// </summary>
		public void Reset()
		{
			m_FlowTotal = 0;
			m_CurrentValues = new Args.LoggerCurrentValuesArgs();
		}

		public override string ToString()
		{
			return this.ID;
		}

		public void GetFlowTotal(XiLogLogger logger)
		{
			logger.CheckConnected();
			this.FlowTotal = logger.GetFlowTotal(Board);
		}
		public void GetCurrentValues(XiLogLogger logger)
		{
			logger.CheckConnected();
			CurrentValues = logger.ReadAllValues(this.Board);
		}

		/// <summary>
		/// Reads the single character just before the first "=" as the board number, so "X2=5"
		/// gives Slave. A null string, one of one character or less, a missing "=", a non-digit
		/// before it, or "=" at position 0 (where reading index -1 throws and is caught) all fall
		/// back to Master. Enum.Parse accepts a digit that names no member, so "7=" yields the
		/// value 7.
		/// </summary>
		public static BoardType GetBoardType(string command)
		{
			try
			{
				if (command.Length > 1)
				{
					int index = command.IndexOf("=");
					if (index != -1 && Char.IsDigit(command[index - 1]))
					{
						string strBoard = string.Format("{0}", command[index - 1]);

						object objBoard = Enum.Parse(typeof(BoardType), strBoard);
						if (objBoard != null)
						{
							return (BoardType)objBoard;
						}
					}
				}
			}
			catch { }

			return BoardType.Master;
		}

		#region Interface
		public int Value
		{
			get { return (int)this.m_BoardType; }
		}
		#endregion

		#region Interface IChannelProp

		/// <summary>
		/// Returns null when no channel of that type has been added.
		/// </summary>
		public ChannelProperties this[ChannelProperties.ChannelTypeEnum t]
		{
			get
			{
				foreach (ChannelProperties p in this.m_Channels)
				{
					if (p.ChannelType == t)
						return p;
				}
				return null;
			}
		}

		/// <summary>
		/// A channel whose type is already present is ignored without error.
		/// </summary>
		public void Add(ChannelProperties pAdd)
		{
			foreach (ChannelProperties p in m_Channels)
			{
				if (p.ChannelType == pAdd.ChannelType)
					return;
			}

			this.m_Channels.Add(pAdd);
		}

		#endregion

	}
}
