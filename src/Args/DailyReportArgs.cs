/*
 * Unpacks one day of logger readings from a raw byte list into a fixed binary record, then exposes
 * it as typed values. PopulateDay pins the padded bytes and marshals them into DAYS_READINGS,
 * replacing any out-of-range flow or pressure sample with a no-value marker. The record's size,
 * worked out by BufferSize, is the most bytes accepted.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using Valmebex.Logger.XiLog.HW.Properties;

namespace Valmebex.Logger.XiLog.HW.Args
{
	public class DailyReportArgs
	{
		/// <summary>
		/// Field order and fixed array sizes set the byte layout: 96 flow floats, 96 pressure
		/// floats, 4 total bytes, then max and min, giving 384 + 384 + 4 + 4 + 4 = 780 bytes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public class DAYS_READINGS
		{
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=96)]
			public float[] Flow = new float[96];

			[MarshalAs(UnmanagedType.ByValArray, SizeConst=96)]
			public float[] Pressure = new float[96];

			[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)]
			public byte[] FlowRain = new byte[4];

			public float MaxPressure;
			public float MinPressure;
		}

		private DAYS_READINGS m_DaysReadings;
		private DateTime m_Date;

		private BoardProperties m_Board;

		public DailyReportArgs(DateTime dt)
		{
			m_Date = dt;
			m_DaysReadings = new DAYS_READINGS();
		}

		/// <summary>
		/// The setter writes the four bytes low byte first, so 0x12345678 is stored as 78 56 34 12;
		/// the getter reads them back with BitConverter.
		/// </summary>
		public int FlowTotal
		{
			get
			{
				return BitConverter.ToInt32(m_DaysReadings.FlowRain, 0);
			}
			set
			{
				m_DaysReadings.FlowRain[0] = (byte) ((value & 0x000000FF) >> (8*0));
				m_DaysReadings.FlowRain[1] = (byte) ((value & 0x0000FF00) >> (8*1));
				m_DaysReadings.FlowRain[2] = (byte) ((value & 0x00FF0000) >> (8*2));
				m_DaysReadings.FlowRain[3] = (byte) ((value & 0xFF000000) >> (8*3));
			}
		}

		public DateTime Date
		{
			get
			{
				return m_Date;
			}
		}

		public float Min
		{
			get
			{
				return m_DaysReadings.MinPressure;
			}
		}

		public float Max
		{
			get
			{
				return m_DaysReadings.MaxPressure;
			}
		}

		/// <summary>
		/// Returns a widened copy, so changing the returned array leaves the stored readings
		/// untouched.
		/// </summary>
		public double[] Pressure
		{
			get
			{
				double[] rv= new double[m_DaysReadings.Pressure.Length];
				Array.Copy(m_DaysReadings.Pressure, 0, rv, 0, m_DaysReadings.Pressure.Length);
				return rv;
			}
		}

		public double[] Flow
		{
			get
			{
				double[] rv = new double[m_DaysReadings.Flow.Length];
				Array.Copy(m_DaysReadings.Flow, 0, rv, 0, m_DaysReadings.Flow.Length);
				return rv;
			}
		}

		public int BufferSize
		{
			get
			{
				return Marshal.SizeOf(m_DaysReadings);
			}
		}

		public BoardProperties Board
		{
			get
			{
				return m_Board;
			}
			set
			{
				m_Board = value;
			}
		}

		public void PopulateDay(ArrayList rawData)
		{
			int bufferSize = this.BufferSize;
			
			// Shorter input is padded with zero bytes below; only longer input is rejected.
			if (rawData.Count > bufferSize)
				throw new Exception(XiLogRes.GetResourceString("srInvalidSourceData"));

			// Every element must be a byte, or this cast throws.
			byte[] bytes = (byte[]) rawData.ToArray(typeof(byte));
			if (bytes.Length < bufferSize)
				Array.Resize(ref bytes, bufferSize);
			
			GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);

			try
			{
				IntPtr ptr = handle.AddrOfPinnedObject();
				m_DaysReadings = (DAYS_READINGS) Marshal.PtrToStructure(ptr, typeof(DAYS_READINGS));
			}
			finally
			{
				handle.Free();
			}

			// Runs after marshalling, so the stored arrays are fixed up in place.
			CheckValues();
		}

		private static void MarshalCopy(byte[] sourceData, int sourceStart, int sourceLength, Array destination, Type arrayType)
		{
			if (arrayType == typeof(float))
			{
				float[] sd = new float[destination.Length];
				int index = 0;
				for (int i = sourceStart; i < sourceStart + sourceLength; i+=4)
				{
					if (index == sourceLength)
						break;

					sd[index] = BitConverter.ToSingle(sourceData, i);
					index ++;
				}

				Array.Copy(sd, 0, destination, 0, destination.Length);
			}
			else if (arrayType == typeof(byte))
			{
				Array.Copy(sourceData, 0, destination, 0, destination.Length);
			}
		}

		private void CheckValues()
		{
			CheckValues(m_DaysReadings.Flow);
			CheckValues(m_DaysReadings.Pressure);
		}

		private void CheckValues(float[] values)
		{
			float NO_VALUE = 0;
			try
			{
				// If reading the shared no-value constant throws, the local fallback is used
				// instead.
				NO_VALUE = (float) DalleRex.CommonData.LoggingFunction.NO_VALUE;
			}
			catch
			{
				NO_VALUE = -9999.99f;
			}
			for (int i = 0; i < values.Length; i++)
			{
				try
				{
					// Catches float.MaxValue and positive infinity.
					if (values[i] >= float.MaxValue)
						values[i] = NO_VALUE;
					else
					{
						double dTest = Double.Parse(values[i].ToString());
						long lTest = (long) values[i];

						// A positive value whose cast to long comes out negative lies outside the
						// long range, so it is replaced too; any exception during the test also
						// gives NO_VALUE.
						if (dTest > 0 && lTest < 0)
						{
							values[i] = NO_VALUE;
						}
					}
				}
				catch
				{
					values[i] = NO_VALUE;
				}
			}
		}
	}
}
