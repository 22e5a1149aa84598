// Stand-in for ATL's string type, which the carried-over code names ATL.bh (outside code):
// m_hString is a GCHandle (as IntPtr) of the .NET string it holds.
using System;
using System.Runtime.InteropServices;

namespace ATL
{
	[StructLayout(LayoutKind.Sequential)]
	public struct bh
	{
		public IntPtr m_hString;
	}
}
