// Stand-in for MFC's CUIntArray (outside code): only named by pointer; m_hData is a GCHandle
// (as IntPtr) of the list of values.
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct CUIntArray
{
	public IntPtr m_hData;
}
