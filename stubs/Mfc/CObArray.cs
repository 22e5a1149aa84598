// Stand-in for MFC's CObject and CObArray (outside code): the object array that
// CUtilities.registerStaticObject keeps its static objects in. Module1.CObArrayConstruct
// constructs one in memory from Module1.@new(20); Module1.CObArraySetAtGrow sets an element,
// growing the array; the element count sits at byte offset 8, where the caller reads it.
using System;
using System.Collections;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct CObject
{
}

[StructLayout(LayoutKind.Explicit, Size = 20)]
public struct CObArray
{
	[FieldOffset(8)] public int m_nSize;
	[FieldOffset(12)] public IntPtr m_hData;
}

public static unsafe partial class Module1
{
	public static CObArray* CObArrayConstruct(CObArray* pArray)
	{
		pArray->m_nSize = 0;
		pArray->m_hData = GCHandle.ToIntPtr(GCHandle.Alloc(new ArrayList()));
		return pArray;
	}
	public static void CObArraySetAtGrow(CObArray* pArray, int nIndex, CObject* pObject)
	{
		ArrayList a = (ArrayList)GCHandle.FromIntPtr(pArray->m_hData).Target;
		while (a.Count <= nIndex)
			a.Add(IntPtr.Zero);
		a[nIndex] = (IntPtr)pObject;
		pArray->m_nSize = a.Count;
	}
}
