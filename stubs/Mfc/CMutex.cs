// Stand-in for MFC's CMutex (outside code): only named by pointer; m_hObject is the handle behind
// it, from Module1.CreateMutexW (stubs/Win32).
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct CMutex
{
	public IntPtr m_hObject;
}
