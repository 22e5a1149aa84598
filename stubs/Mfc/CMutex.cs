// Stand-in for MFC's CMutex (outside code): only named by pointer; the handle behind it comes
// from Module1.CreateMutexW (stubs/Win32).
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct CMutex
{
}
