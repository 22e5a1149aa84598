using System;
using System.Runtime.InteropServices;

/// <summary>
/// The global functions the carried-over code calls: C runtime (rand, new/delete, _finite, ceil),
/// the numeric sort and the xBase reader.
/// </summary>
public static unsafe partial class Module1
{
	private static Random m_pRandom = new Random(1);

	/// <summary>
	/// A pseudo-random integer in [0, 32767].
	/// </summary>
	public static int rand()
	{
		lock (m_pRandom)
		{
			return m_pRandom.Next(32768);
		}
	}
	public static void* @new(long nSize)
	{
		return (void*)Marshal.AllocHGlobal((IntPtr)nSize);
	}
	public static void delete(void* p)
	{
		Marshal.FreeHGlobal((IntPtr)p);
	}
	public static int _finite(double d)
	{
		return (double.IsNaN(d) || double.IsInfinity(d)) ? 0 : 1;
	}
	public static double ceil(double d)
	{
		return Math.Ceiling(d);
	}
	/// <summary>
	/// Sorts l[nFirst..nLast] ascending, both ends included.
	/// </summary>
	public static void SortAscending(double* l, uint nFirst, uint nLast)
	{
		if (nLast < nFirst || nLast == uint.MaxValue)
			return;
		uint nCount = nLast - nFirst + 1U;
		double[] a = new double[nCount];
		Marshal.Copy((IntPtr)(l + nFirst), a, 0, (int)nCount);
		Array.Sort(a);
		Marshal.Copy(a, 0, (IntPtr)(l + nFirst), (int)nCount);
	}
	/// <summary>
	/// The number in field nField of record nRecord of an xBase file; 0 where none is written.
	/// </summary>
	public static double ReadXBaseNumber(CFileXBase* pFile, int nRecord, int nField)
	{
		CXBaseTable pTable = (CXBaseTable)GCHandle.FromIntPtr(pFile->m_hObject).Target;
		object[] aRecord = nRecord < pTable.m_aRecords.Count ? pTable.m_aRecords[nRecord] : new object[0];
		object pValue = nField < aRecord.Length ? aRecord[nField] : null;
		return pValue == null ? 0.0 : Convert.ToDouble(pValue, System.Globalization.CultureInfo.InvariantCulture);
	}
	/// <summary>
	/// Closes an xBase file and frees its record; a null file is left alone.
	/// </summary>
	public static void CloseXBase(CFileXBase* pFile)
	{
		if (pFile == null)
			return;
		CloseHandle((void*)pFile->m_hObject);
		delete(pFile);
	}
}
