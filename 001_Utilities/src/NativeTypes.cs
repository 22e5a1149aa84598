using System;
using System.Runtime.InteropServices;

// The native writer and reader records that 001's classes hold by pointer. Each is allocated with
// Marshal.AllocHGlobal; m_hObject, where a record has one, is a GCHandle (as IntPtr) of the managed
// object doing the work (CFileMIF: the .mif writer, m_hMid the .mid writer), and the other fields
// sit at the byte offsets the classes read.

[StructLayout(LayoutKind.Explicit, Size = 32)]
public struct CFileUtils
{
}

[StructLayout(LayoutKind.Explicit, Size = 32)]
public struct CFileKML
{
	[FieldOffset(0)] public IntPtr m_hObject;
}

[StructLayout(LayoutKind.Explicit, Size = 40)]
public struct CFileMIF
{
	[FieldOffset(0)] public IntPtr m_hObject;
	[FieldOffset(8)] public IntPtr m_hMid;
}

[StructLayout(LayoutKind.Explicit, Size = 40)]
public struct CFileMIF2
{
	[FieldOffset(36)] public int m_bSegLoad;
}

[StructLayout(LayoutKind.Explicit, Size = 32)]
public struct CFileShp
{
	[FieldOffset(0)] public IntPtr m_hObject;
	[FieldOffset(16)] public int m_nShapeType;
	[FieldOffset(24)] public int m_nEntities;
}

[StructLayout(LayoutKind.Explicit, Size = 88)]
public struct CFileShp2
{
	[FieldOffset(84)] public int m_bSegLoad;
}

[StructLayout(LayoutKind.Explicit, Size = 32)]
public struct CFileXBase
{
	[FieldOffset(0)] public IntPtr m_hObject;
	[FieldOffset(24)] public int m_nFieldCount;
}

/// <summary>
/// One delimited text file read row by row; m_hObject holds its reader.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 16)]
public struct CInputFile
{
	[FieldOffset(0)] public IntPtr m_hObject;
}
