/*
 * One database record: an object id and its properties. Write packs the properties into one
 * buffer, with all 16-byte entries first and then each string or blob payload at a 4-byte-aligned
 * offset, and sends it through CeDbNetWriteRecord. Read fetches the next record from an open
 * handle and rebuilds the properties from the returned buffer.
 */
namespace Dallerex.CeDb
{
	using System;

	public class CeDbRecord
	{
		private int m_oid;
		private CeDbPropertyCollection m_arrProp;
		
		public CeDbRecord()
		{
			m_oid = 0;
			m_arrProp = new CeDbPropertyCollection();
		}
		
		public CeDbPropertyCollection Properties
		{
			get
			{
				return m_arrProp;
			}
		}
		
		public int Id
		{
			get
			{
				return m_oid;
			}
		}
		
		public int Write (System.IntPtr hDbase, int oid)
		{
			int iProp = 0;
			int cbProp;
			int cbSize = 0;
			int cbData = 0;
			byte[] data = null;
			foreach ( CeDbProperty prop in m_arrProp.Values ) {
				// Rounding at each step gives the same total as entries first and then aligned
				// payloads, because 16 is a multiple of 4. Example: a string "Ann" (8 bytes) and
				// an Int32 take cbSize through 16, 24, 40 and 40.
				cbSize = AddOffset (cbSize, 16);
				cbSize = AddOffset(cbSize, prop.DataSize);
			}
			
			data = new byte[cbSize];
			
			// Payloads start right after all entries; in the example above that is 32, so 32 is
			// written at byte 8 of the string's entry.
			cbData = m_arrProp.Count * 16;
			
			iProp = 0;
			foreach ( CeDbProperty prop in m_arrProp.Values ) {
				cbProp = prop.DataSize;
				System.Buffer.BlockCopy (prop.GetPropBytes(), 0, data, iProp * 16, 16);
				if (cbProp > 0) {
					System.Buffer.BlockCopy (prop.GetDataBytes () , 0, data, cbData, cbProp);
					if (CeDbPropertyID.GetCeDbType (prop.PropID) == CeDbType.String) {
						System.Buffer.BlockCopy (System.BitConverter.GetBytes (cbData) , 0, data, iProp * 16 + sizeof (int) * 2, sizeof (int));
					}
					else {
						System.Buffer.BlockCopy (System.BitConverter.GetBytes (cbData) , 0, data, iProp * 16 + sizeof (int) * 3, sizeof (int));
					}
					cbData = AddOffset (cbData , cbProp);
				}
				iProp++;
			}
			return CeDbApi.CeDbNetWriteRecord (hDbase, oid, (ushort)m_arrProp.Count, data);
		}
		
		public void Read (System.IntPtr hDbase)
		{
			int nBufferSize = 0;
			short nProps = 0;
			System.IntPtr hRecordBuffer = System.IntPtr.Zero;
			
			m_arrProp.Clear ();
			// An id of 0 means no record was read; the properties stay empty and nothing is freed.
			m_oid = CeDbApi.CeDbNetReadRecord (hDbase, ref nProps, ref hRecordBuffer, ref nBufferSize);
			
			if (m_oid != 0) {
				byte[] recBuffer = new byte[nBufferSize];
				CeDbApi.CeDbNetLocalToArray (hRecordBuffer, recBuffer, nBufferSize);
				for (int i = 0 ; i < nProps ; i++) {
					CeDbProperty prop = new CeDbProperty (recBuffer, i * 16);
					m_arrProp.Add (prop);
				}
				CeDbApi.LocalFree (hRecordBuffer);
			}
		}
		
		private int AddOffset (int nCurrent, int nAdd)
		{
			const int cb4 = 4;
			// Rounds nCurrent + nAdd up to a multiple of 4; for example, AddOffset(16, 6) is 22
			// rounded up to 24.
			int nTotal = nCurrent + nAdd;
			int nMod = nTotal % cb4;
			if (nMod != 0) 
				nTotal += cb4 - nMod;
			return nTotal;
		}
															
	}
}
