/*
 * Static helpers that allocate and free unmanaged HGlobal blocks through Marshal; a block from
 * AllocHGlobal is handed back to FreeHGlobal, and both report IntPtr.Zero through Log.
 */
using System;
using System.Runtime.InteropServices;

public class Util_UnmanagedManager
{
	public Util_UnmanagedManager()
	{
	}

	public static IntPtr AllocHGlobal(int size, bool output = true)
	{
		IntPtr intPtr = Marshal.AllocHGlobal(size);
		if (intPtr == IntPtr.Zero)
		{
			Log("Util_UnmanagedManager::AllocHGlobal p == IntPtr.Zero", true);
			return IntPtr.Zero;
		}
		return intPtr;
	}

	/// <summary>
	/// A zero pointer returns false without freeing; any other pointer is freed and true returned,
	/// so each block must be passed only once.
	/// </summary>
	public static bool FreeHGlobal(IntPtr p, bool output = true)
	{	
		if (p == IntPtr.Zero)
		{
			Log("Util_UnmanagedManager::FreeHGlobal p == IntPtr.Zero", true);
			return false;
		}
		Marshal.FreeHGlobal(p);
		return true;
	}

	public static int GetAllocedCount()
	{
        return 0;
	}

	public static int GetUsedAllocsize()
	{
        return 0;
	}

	private static void Log(string log, bool output = true)
	{
	}
}
