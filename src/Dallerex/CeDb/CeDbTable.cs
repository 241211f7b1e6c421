/*
 * Names a database on a volume and opens it on demand. Each Open returns a new CeDbRecordSet
 * around a fresh native handle, or throws CeDbException when the native call returns -1.
 */
using System;

namespace Dallerex.CeDb
{
	public class CeDbTable
	{
		private CeDbVolume m_volume;
		private string m_strName;
		private int m_nFlags;
		private int m_oid = 0;
		
		public CeDbTable(CeDbVolume volume, string strName, int nFlags)
		{
			m_volume = volume;
			m_strName = strName;
			m_nFlags = nFlags;
		}
		
		public CeDbTable(CeDbVolume volume, string strName)
		{
			m_volume = volume;
			m_strName = strName;
			m_nFlags = 0;
		}
		
		public CeDbRecordSet Open (CeDbOpenFlags flags, uint propid)
		{
			System.IntPtr hDbase = System.IntPtr.Zero;
			// Copied into a local variable because a property value cannot be passed by ref.
			CEGUID ceguid = m_volume.CeGuid;
			// m_oid is passed by reference, so whatever the native call writes back is kept,
			// reported by Id and passed to the next Open.
			hDbase = CeDbApi.CeOpenDatabaseEx (ref ceguid, ref m_oid, m_strName, propid, (uint)flags, System.IntPtr.Zero);
			if (hDbase != (System.IntPtr)(-1))
				return new CeDbRecordSet (hDbase);
			else
				throw new CeDbException ("Failed to open table");
		}
		
		public string Name
		{
			get
			{
				return m_strName;
			}
		}
		
		public int Flags
		{
			get
			{
				return m_nFlags;
			}
		}
		
		public int Id
		{
			get
			{
				return m_oid;
			}
		}
	}
}
