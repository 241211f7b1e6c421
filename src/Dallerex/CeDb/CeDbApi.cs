/*
 * Native bindings for the Windows CE database API in coredll and for a helper library, CeDbNet,
 * plus the CEGUID volume identifier these calls take. Strings are marshalled as UTF-16, and every
 * call records its last error for Marshal.GetLastWin32Error. CeDbTable obtains a database handle
 * from CeOpenDatabaseEx, and CeDbRecord uses such a handle with the CeDbNet calls, building and
 * parsing their raw byte buffers.
 */
namespace Dallerex.CeDb
{
	using System;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;
	
	/// <summary>
	/// Four 32-bit fields in declaration order, so a value passed by ref matches the native 16-byte
	/// identifier.
	/// </summary>
	public struct CEGUID
	{
		public int Data1;
		public int Data2;
		public int Data3;
		public int Data4;
		
		public static CEGUID InvalidGuid ()
		{
			CEGUID guid;
			guid.Data1 = -1;
			guid.Data2 = -1;
			guid.Data3 = -1;
			guid.Data4 = -1;
			return guid;
		}
		
		public static CEGUID SystemGuid ()
		{
			CEGUID guid;
			guid.Data1 = 0;
			guid.Data2 = 0;
			guid.Data3 = 0;
			guid.Data4 = 0;
			return guid;
		}
	}
	
	public class CeDbApi
	{
		[DllImport("coredll", EntryPoint = "LocalFree", CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern System.IntPtr LocalFree(System.IntPtr hMem);
		
		[DllImport("coredll", EntryPoint = "CloseHandle", CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern bool CloseHandle ( System.IntPtr hHandle );

		[DllImport("coredll", EntryPoint = "CeMountDBVol", CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern  bool		CeMountDBVol ( ref CEGUID ceguid , string strDbVol , FileFlags flags  );

		[DllImport("coredll", EntryPoint = "CeUnmountDBVol", CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern  bool		CeUnmountDBVol ( ref CEGUID ceguid );

		[DllImport("coredll", EntryPoint = "CeOidGetInfoEx", CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern  bool		CeOidGetInfoEx ( ref CEGUID ceguid , int oid , byte[] info );

		[DllImport("coredll", EntryPoint = "CeCreateDatabaseEx", CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern  int		CeCreateDatabaseEx ( ref CEGUID ceguid , byte[] info );

		/// <summary>
		/// oid is passed by ref so the native call can both read and write it; CeDbTable compares
		/// the returned handle with -1 to detect failure.
		/// </summary>
		[DllImport("coredll", EntryPoint = "CeOpenDatabaseEx", CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern  IntPtr	CeOpenDatabaseEx ( ref CEGUID ceguid , ref int oid , string strName , uint propid , uint flags , IntPtr pRequest );

		[DllImport("coredll", EntryPoint = "CeSeekDatabase", CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern  int CeSeekDatabase( IntPtr hDbase, uint dwSeekType , int dwValue , ref uint dwIndex );

		[DllImport("coredll", EntryPoint = "CeDeleteRecord", CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern  bool		CeDeleteRecord( IntPtr hDbase , int oid );

		/// <summary>
		/// Takes the packed buffer that CeDbRecord.Write builds: nProps 16-byte entries followed by
		/// their 4-byte-aligned data.
		/// </summary>
		[DllImport("CeDbNet", EntryPoint = "CeDbNetWriteRecord", CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern  int CeDbNetWriteRecord ( IntPtr hDbase, int oid, UInt16 nProps, byte[] pPropVal );

		/// <summary>
		/// CeDbRecord treats a return of 0 as no record read; otherwise it copies nSize bytes from
		/// the returned native buffer with CeDbNetLocalToArray and then releases that buffer with
		/// LocalFree.
		/// </summary>
		[DllImport("CeDbNet", EntryPoint = "CeDbNetReadRecord", CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern  int CeDbNetReadRecord ( IntPtr hDbase, ref short nProps, ref IntPtr pBuffer, ref int nSize );

		[DllImport("CeDbNet", EntryPoint = "CeDbNetLocalToArray", CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern  void CeDbNetLocalToArray ( IntPtr  hLocal,  byte[] data,  int nSize );
	}
}
