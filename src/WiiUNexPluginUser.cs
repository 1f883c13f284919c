/*
 * Maps a type code to a managed type and uses it to size or read unmanaged data by marshalling.
 * GetDataSize and GetData both go through GetType, so one switch sets both size and decoding.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class WiiUNexPluginUser
{
    /// <summary>
    /// Sequential layout keeps id before point in unmanaged memory for marshalling.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct UserData
    {
        [MarshalAs(UnmanagedType.I4)]
        public int id;
        [MarshalAs(UnmanagedType.I8)]
        public Int64 point;

        public UserData(int id, Int64 point)
        {
            this.id = id;
            this.point = point;
        }
    };

    /// <summary>
    /// Each code names one element type; MAX and unlisted values map to object.
    /// </summary>
    public enum WUPP_USERCLONE_TYPENUM
    {
        WUPP_USERCLONE_TYPENUM_S8,
        WUPP_USERCLONE_TYPENUM_U8,
        WUPP_USERCLONE_TYPENUM_S16,
        WUPP_USERCLONE_TYPENUM_U16,
        WUPP_USERCLONE_TYPENUM_S32,
        WUPP_USERCLONE_TYPENUM_U32,
        WUPP_USERCLONE_TYPENUM_S64,
        WUPP_USERCLONE_TYPENUM_U64,
        WUPP_USERCLONE_TYPENUM_F32,
        WUPP_USERCLONE_TYPENUM_F64,
        WUPP_USERCLONE_TYPENUM_USERDATA,
        WUPP_USERCLONE_TYPENUM_MAX
    };

    /// <summary>
    /// Translates each type code to its managed type, for example S16 to Int16 and F32 to Single.
    /// </summary>
    public static Type GetType(WUPP_USERCLONE_TYPENUM elementTypeNum)
    {
        switch (elementTypeNum)
        {
            case WUPP_USERCLONE_TYPENUM.WUPP_USERCLONE_TYPENUM_S8: return typeof(SByte);
            case WUPP_USERCLONE_TYPENUM.WUPP_USERCLONE_TYPENUM_U8: return typeof(Byte);
            case WUPP_USERCLONE_TYPENUM.WUPP_USERCLONE_TYPENUM_S16: return typeof(Int16);
            case WUPP_USERCLONE_TYPENUM.WUPP_USERCLONE_TYPENUM_U16: return typeof(UInt16);
            case WUPP_USERCLONE_TYPENUM.WUPP_USERCLONE_TYPENUM_S32: return typeof(Int32);
            case WUPP_USERCLONE_TYPENUM.WUPP_USERCLONE_TYPENUM_U32: return typeof(UInt32);
            case WUPP_USERCLONE_TYPENUM.WUPP_USERCLONE_TYPENUM_S64: return typeof(Int64);
            case WUPP_USERCLONE_TYPENUM.WUPP_USERCLONE_TYPENUM_U64: return typeof(UInt64);
            case WUPP_USERCLONE_TYPENUM.WUPP_USERCLONE_TYPENUM_F32: return typeof(Single);
            case WUPP_USERCLONE_TYPENUM.WUPP_USERCLONE_TYPENUM_F64: return typeof(Double);
            case WUPP_USERCLONE_TYPENUM.WUPP_USERCLONE_TYPENUM_USERDATA: return typeof(UserData);
        }
        return typeof(object);
    }

    /// <summary>
    /// Byte size from Marshal.SizeOf on the mapped type, for example 4 for S32 or 8 for F64.
    /// </summary>
    public static int GetDataSize(WUPP_USERCLONE_TYPENUM elementTypeNum)
    {
        return Marshal.SizeOf(GetType(elementTypeNum));
    }

    /// <summary>
    /// Copies the value at pVal into a new boxed object of the mapped type; pVal must point to at
    /// least GetDataSize bytes.
    /// </summary>
    public static object GetData(IntPtr pVal, WUPP_USERCLONE_TYPENUM elementTypeNum)
    {
        return Marshal.PtrToStructure(pVal, GetType(elementTypeNum));
    }
}
