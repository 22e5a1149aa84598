/*
 * Holds one row of distances in unmanaged double buffers. The constructor allocates m_adValues
 * with one slot per column. GetSortedArray builds a sorted copy on first use, and GetFrequency
 * binary-searches that copy against a radius. Dispose is what returns the owned buffers to the
 * unmanaged heap.
 */
using System;
using System.Runtime.InteropServices;

public class CRowIteratorParam : IDisposable
{
	public unsafe CRowIteratorParam(CRowIterator pIterator, uint nRow, uint nColumns)
	{
		m_pIterator = pIterator;
		m_nRow = nRow;
		m_nColumns = nColumns;
		uint size;
		// 536870911 is the largest count whose size times 8 still fits in a uint, so larger counts
		// request uint.MaxValue bytes instead of wrapping.
		if (nColumns <= 536870911u)
		{
			size = nColumns << 3;
		}
		else
		{
			size = uint.MaxValue;
		}
		m_adValues = (double*)Marshal.AllocHGlobal((IntPtr)(long)size);
		adTimeDiff = null;
		m_adSorted = null;
		bReplaced = false;
	}

	private unsafe void Cleanup()
	{
		if (!bReplaced)
		{
			Marshal.FreeHGlobal((IntPtr)m_adValues);
		}
		Marshal.FreeHGlobal((IntPtr)adTimeDiff);
		Marshal.FreeHGlobal((IntPtr)m_adSorted);
		m_adValues = null;
		adTimeDiff = null;
		m_adSorted = null;
	}


	/// <summary>
	/// The owned buffer is freed only once; after that bReplaced stays true, so Cleanup leaves vals
	/// for whoever supplied it.
	/// </summary>
	public unsafe void setReplacementDistance(double* vals)
	{
		if (!bReplaced)
		{
			Marshal.FreeHGlobal((IntPtr)m_adValues);
		}
		bReplaced = true;
		m_adValues = vals;
	}


	public unsafe double* GetSortedArray()
	{
		if (m_adSorted == null)
		{
			uint size;
			if (m_nColumns <= 536870911u)
			{
				size = m_nColumns << 3;
			}
			else
			{
				size = uint.MaxValue;
			}
			m_adSorted = (double*)Marshal.AllocHGlobal((IntPtr)(long)size);
			for (uint i = 0u; i < m_nColumns; i++)
			{
				m_adSorted[i] = m_adValues[i];
			}
			CDistanceUtilities.quickNumericSort(m_adSorted, m_nColumns);
		}
		return m_adSorted;
	}

	public unsafe uint GetFrequency(double dRadius)
	{
		GetSortedArray();
		uint max = m_nColumns;
		return SearchSortedArray(0u, max, dRadius);
	}

	/// <summary>
	/// For sorted values 1, 2, 3, 4 and key 2.5: the middle index 2 holds 3, which is above the
	/// key, so max becomes 2; index 1 holds 2, at or below the key, so min becomes 1; the result is
	/// 2. With a range narrower than two, max is returned unchanged.
	/// </summary>
	protected unsafe uint SearchSortedArray(uint min, uint max, double key)
	{
		if (max > min + 1u)
		{
			double* ptr = m_adSorted;
			do
			{
				uint num = (min + max) >> 1;
				if (ptr[num] <= key)
				{
					min = num;
				}
				else
				{
					max = num;
				}
			}
			while (max > min + 1u);
		}
		return max;
	}

	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			Cleanup();
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	public uint m_nRow;

	public uint m_nColumns;

	public unsafe double* m_adValues;

	/// <summary>
	/// Never allocated here, but Cleanup frees it with FreeHGlobal, so any buffer stored in it must
	/// come from AllocHGlobal.
	/// </summary>
	public unsafe double* adTimeDiff;

	public CRowIterator m_pIterator;

	protected unsafe double* m_adSorted;

	protected bool bReplaced;
}
