// Stand-in for the Win32 kernel handle functions CreateMutexW and CloseHandle (outside code; no
// Win32 under Mono). A handle is a GCHandle (as IntPtr) of the .NET object behind it; closing it
// disposes that object.
using System;
using System.Runtime.InteropServices;
using System.Threading;

public static unsafe partial class Module1
{
	public static void* CreateMutexW(void* lpMutexAttributes, int bInitialOwner, char* lpName)
	{
		return (void*)GCHandle.ToIntPtr(GCHandle.Alloc(new Mutex(bInitialOwner != 0)));
	}
	/// <summary>
	/// Returns nonzero when the handle was closed.
	/// </summary>
	public static int CloseHandle(void* hObject)
	{
		if (hObject == null || hObject == (void*)new IntPtr(-1))
			return 0;
		GCHandle h = GCHandle.FromIntPtr((IntPtr)hObject);
		IDisposable d = h.Target as IDisposable;
		if (d != null)
			d.Dispose();
		h.Free();
		return 1;
	}
}
