/*
 * Walks an ArrayList by index for foreach use, starting before the first item.
 */
using System;
using System.Collections;

namespace Valmebex.Logger.XiLog.HW.Utilities
{
	public class Enumerator : System.Collections.IEnumerator
	{
		private int nIndex;
		private ArrayList m_Items;

		public Enumerator(ArrayList coll)
		{
			m_Items = coll;
			nIndex = -1;
		}

		public void Reset()
		{
			nIndex = -1;
		}

		public bool MoveNext()
		{
			nIndex++;
			return nIndex<m_Items.Count;
		}

		public Object Current
		{
			get
			{
				// Returns null before MoveNext or after the end instead of throwing.
				if (nIndex < 0 || nIndex >= m_Items.Count)
				    return null;
				else
				    return m_Items[nIndex];
			}
		}
	}
}
