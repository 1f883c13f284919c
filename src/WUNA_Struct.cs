/*
 * Marshals data between Unity and a native plugin using flat records of a count plus a pointer.
 * CppArray reads native arrays and UTF-16 strings into managed form. It also builds such records
 * in unmanaged memory from strings, string lists and structure lists. Every block the builders
 * allocate is appended to the caller's useptr list, so that list ends up holding each pointer made
 * for the native call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;		// Listを使用
using System.Runtime.InteropServices;		// DllImport用

/// <summary>
/// Size=8 holds the single eight-byte pointer.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=8)]
public struct CppArray_INT
{
	// ポインタ
	public IntPtr ptr;

	/// コンストラクタ
	public CppArray_INT(IntPtr src)
	{
		// 接続
		this = WiiUNexPlugin.ExchangePtrToStruct<CppArray_INT>(src);
	}
}

// C++リスト用 (count padded to 8, then the pointer: 16 bytes)
[StructLayout(LayoutKind.Sequential, Size=16)]
public struct CppArray
{
	// 個数
	public int count;
	
	// ポインタ
	public IntPtr ptr;

	/// コンストラクタ
	public CppArray(IntPtr src)
	{
		// 接続
		this = WiiUNexPlugin.ExchangePtrToStruct<CppArray>(src);
	}

	// C++ -> Unity
	public void ToList<T>(ref List<T> list)
	{
		// NULLチェック
		if (null == list)
		{
			// A null list is replaced by a new one; an existing list is appended to, not cleared.
			list = new List<T>();
		}

		// C++リストポインタ
		IntPtr tp = this.ptr;

		// リスト作成
		for(int i = 0; i < this.count; i++)
		{
			list.Add((T)Marshal.PtrToStructure(tp, typeof(T)));
			// Elements are read back to back with a stride of the marshalled size of T, so the
			// native element layout must match T exactly.
			tp = IntPtr.Add(tp, Marshal.SizeOf(typeof(T)));				// ポインタを進める
		}
	}

	// C++ -> Unity string型はリストにせず直接キャストする
	public string ToStr()
	{
		// パラメータが不足(異常)
		if (1 > this.count || IntPtr.Zero == this.ptr)
		{
			return string.Empty;
		}

		// count is a character count that includes the terminator StringToIntPtr writes, and
		// trailing NULs are trimmed; for "ab", count is 3 and the result is "ab".
		return Marshal.PtrToStringUni(this.ptr, this.count).TrimEnd('\0');
	}

	// Unity -> C++(System.StringをAdapterのstringへキャスト)
	public static IntPtr StringToIntPtr(ref List<IntPtr> useptr, string param)
	{
		CppArray ca = new CppArray();
		ca.count = 0;
		ca.ptr = IntPtr.Zero;

		// 指定があるときのみ展開
		if (null != param &&
		    0 < param.Length)
		{
			// NULL終端を追加
			param = param + '\0';

			// string文字数のPtr作成
			ca.count = param.Length;
			// Two bytes per UTF-16 character: "ab" plus its terminator is 3 characters, so 6
			// bytes.
			ca.ptr = Util_UnmanagedManager.AllocHGlobal(2 * param.Length, true);
			useptr.Add(ca.ptr);

			char[] chars = param.ToCharArray();
			Marshal.Copy(chars, 0, ca.ptr, chars.Length);
		}

		// CppArrayインスタンスのポインタ
		IntPtr cp = Util_UnmanagedManager.AllocHGlobal(Marshal.SizeOf(ca), true);
		// A null or empty string still gets a header, with count 0 and a zero pointer.
		Marshal.StructureToPtr(ca, cp, false);
		useptr.Add(cp);
		return cp;
	}

	// Unity -> C++(System.Collectionsをstd::stringへキャスト)
	public static IntPtr StringToIntPtr(ref List<IntPtr> useptr, ref List<string> param)
	{
		List<IntPtr> list = new List<IntPtr>();
		if (null != param &&
		    0 < param.Count)
		{
			for (int i = 0; i < param.Count; i++)
			{
				// list.Addして戻り値を受け取る順番を確実に
				list.Add(StringToIntPtr(ref useptr, param[i]));
			}
		}

		// The result is a header whose elements are pointers to per-string headers; two non-empty
		// strings add six entries to useptr.
		return ListToIntPtr<IntPtr>(ref useptr, ref list);
	}

	// Unity -> C++(System.Collectionsをstd::vectorへキャスト)
	public static IntPtr ListToIntPtr<T>(ref List<IntPtr> useptr, ref List<T> param)
	{
		CppArray ca = new CppArray();
		ca.count = 0;
		ca.ptr = IntPtr.Zero;

		// 指定があるときのみ展開
		if (null != param &&
		    0 < param.Count)
		{
			// CppArrayインスタンスのポインタ
			ca.count = param.Count;
			int size = Marshal.SizeOf(typeof(T));
			if (0 < param.Count) 
			{
				ca.ptr = Util_UnmanagedManager.AllocHGlobal(size * param.Count, true);
				useptr.Add(ca.ptr);
			}

			// ArrayにListの中身を詰め込む
			IntPtr tp = new IntPtr(ca.ptr.ToInt64());
			for(int i = 0; i < param.Count; i++)
			{
				Marshal.StructureToPtr(param[i], tp, false);
				// Advances by the marshalled size of T, the same stride ToList uses to read
				// elements back.
				tp = new IntPtr(tp.ToInt64() + size);				// ポインタを進める
			}
		}

		// 外部用
		IntPtr cp = Util_UnmanagedManager.AllocHGlobal(Marshal.SizeOf(ca), true);
		Marshal.StructureToPtr(ca, cp, false);
		useptr.Add(cp);
		return cp;
	}
}
