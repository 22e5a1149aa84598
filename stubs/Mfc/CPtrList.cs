// Stand-in for MFC's CPtrList (outside code): only named by pointer; m_hData is a GCHandle
// (as IntPtr) of the list of pointers.
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct CPtrList
{
	public IntPtr m_hData;
}
