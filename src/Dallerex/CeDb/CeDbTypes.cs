/*
 * Managed copies of the native Windows CE database constants, plus one notification structure,
 * used when mounting volumes, opening tables and seeking records.
 */
using System;
using System.Runtime.InteropServices;

namespace Dallerex.CeDb
{
    // Flags used when creating/opening a file
    public enum FileFlags : int
    {
        /// <summary>
        /// These values match the Win32 file creation dispositions, 1 through 5.
        /// </summary>
        CreateNew       = 0x00000001,
        CreateAlways    = 0x00000002,
        OpenExisting    = 0x00000003,
        OpenAlways      = 0x00000004,
        TruncateExisting    = 0x00000005,
    }

    public enum CeDbOpenFlags : uint
    {
        None            = 0x00000000,
        AutoIncrement   = 0x00000001,
    }

    [Flags]
    public enum CeDbValidFlags : int
    {
        ValidName       = 0x00000001,
        ValidType       = 0x00000002,
        ValidSortSpec   = 0x00000004,
        ValidModTime    = 0x00000008,
        ValidDbFlags    = 0x00000010,
        /// <summary>
        /// 0x17 combines ValidName, ValidType, ValidSortSpec and ValidDbFlags (1+2+4+0x10) and
        /// leaves out ValidModTime.
        /// </summary>
        ValidCreate     = 0x00000017,
    }

    // Database item types
    public enum CeDbType : ushort
    {
        /// <summary>
        /// These codes match the standard variant type numbers, for example 31 for a wide string
        /// and 65 for a blob.
        /// </summary>
        Int16       = 2,
        UInt16      = 18,
        Int32       = 3,
        UInt32      = 19,
        FileTime    = 64,
        String      = 31,
        Blob        = 65,
        Bool        = 11,
        Double      = 5,
    }

    [Flags]
    public enum CeDbSeek : uint
    {
        SeekCEOID             = 0x00000001,
        /// <summary>
        /// CeDbRecordSet pairs these flags with an offset: Beginning and End with 0, and Current
        /// with 1 or -1.
        /// </summary>
        SeekBeginning         = 0x00000002,
        SeekEnd               = 0x00000004,
        SeekCurrent           = 0x00000008,
        SeekValueSmaller      = 0x00000010,
        SeekValueFirstEqual   = 0x00000020,
        SeekValueGreater      = 0x00000040,
        SeekValueNextEqual    = 0x00000080,
    }

    // Database types specifiers
    public enum CeObjectType : ushort
    {
        Invalid     = 0x0000,
        File        = 0x0001,
        Directory   = 0x0002,
        Database    = 0x0003,
        Record      = 0x0004,
    }

	 /// <summary>
	 /// Sequential layout keeps the declared field order for marshaling; the IntPtr fields make the
	 /// struct's size depend on pointer width.
	 /// </summary>
	 [StructLayout(LayoutKind.Sequential)]
	 public struct CENOTIFYREQUEST
	 {
		 public uint dwSize;
		 public IntPtr hWnd;
		 public uint dwFlags;
		 public IntPtr hHeap;
		 public uint dwParam;
	 }

}
