// Stand-in for ATL's string type CStringT (outside code):
// m_hString is a GCHandle (as IntPtr) of the .NET string it holds.
using System;
using System.Runtime.InteropServices;

namespace ATL
{
	[StructLayout(LayoutKind.Sequential)]
	public struct CStringT
	{
		public IntPtr m_hString;
	}
}
