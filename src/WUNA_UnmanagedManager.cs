/*
 * Thin static wrappers over Marshal.AllocHGlobal and Marshal.FreeHGlobal that treat a zero pointer
 * specially: allocation passes back IntPtr.Zero when the result is zero, and freeing a zero
 * pointer returns false without reaching Marshal.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;		// DllImport用
using System.Collections.Generic;			// Dictionary用

public class WUNA_UnmanagedManager
{
		// Alloc
		public static IntPtr AllocHGlobal(int size)
		{
        	IntPtr	p = Marshal.AllocHGlobal(size);
			if (IntPtr.Zero == p)
			{
				Log("WUNA_UnmanagedManager::AllocHGlobal p == IntPtr.Zero");
				return IntPtr.Zero;
			}

			return p;
		}

		// Free
		public static bool FreeHGlobal(IntPtr p)
		{
        	if (IntPtr.Zero == p)
			{
				Log("WUNA_UnmanagedManager::FreeHGlobal p == IntPtr.Zero");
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

		private static void Log(string log)
		{
		}
}
