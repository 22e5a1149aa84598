// Stand-in for MFC's CStdioFile (outside code): a text file; m_hFile is a GCHandle (as IntPtr)
// of the .NET stream reader or writer doing the work.
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct CStdioFile
{
	public IntPtr m_hFile;
}
