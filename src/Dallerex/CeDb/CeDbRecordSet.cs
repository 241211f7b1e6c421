/*
 * Wraps an open table handle as a cursor. The Move methods seek through the native API and keep
 * the id of the record found, while Read, Update, Insert and Delete act on the same handle. The
 * set takes over the handle: Close, Dispose or the finalizer closes it, and Dispose closes it at
 * most once.
 */
using System;

namespace Dallerex.CeDb
{
    public class CeDbRecordSet : IDisposable
    {
        private bool m_bDisposed;
        private IntPtr m_hTable = IntPtr.Zero;
        private uint m_dwIndex = 0;
        /// <summary>
        /// Id returned by the last seek; 0 means no record was found, which makes the Move methods
        /// return false.
        /// </summary>
        private int m_oidRec = 0;

        public CeDbRecordSet(IntPtr hTable)
        {
            m_hTable = hTable;
            m_bDisposed = false;
        }

        ~CeDbRecordSet()
		{
			Dispose(false);
		}

		protected virtual void Dispose(bool bDisposing)
		{ 
			if(!m_bDisposed)
			{
				Close();
			}
			m_bDisposed = true;
		}

        public void Close()
        {
            CeDbApi.CloseHandle(m_hTable);
            m_hTable = IntPtr.Zero;
        }

        public bool MoveFirst()
        {
            m_oidRec = CeDbApi.CeSeekDatabase(m_hTable, (uint)CeDbSeek.SeekBeginning, 0, ref m_dwIndex);

            return (m_oidRec != 0);
        }

        public bool MoveNext()
        {
            // Seeks 1 record on from the current position; MovePrev uses -1 in the same way.
            m_oidRec = CeDbApi.CeSeekDatabase(m_hTable, (uint)CeDbSeek.SeekCurrent, 1, ref m_dwIndex);

            return (m_oidRec != 0);
        }

        public bool MovePrev()
        {
            m_oidRec = CeDbApi.CeSeekDatabase(m_hTable, (uint)CeDbSeek.SeekCurrent, -1, ref m_dwIndex);

            return (m_oidRec != 0);
        }

        public bool MoveLast()
        {
            m_oidRec = CeDbApi.CeSeekDatabase(m_hTable, (uint)CeDbSeek.SeekEnd, 0, ref m_dwIndex);

            return (m_oidRec != 0);
        }

        public CeDbRecord Read()
        {
            CeDbRecord record = new CeDbRecord();

            // Reads the record at the position left by the last Move call.
            record.Read(m_hTable);

            return record;
        }

        public void Update(CeDbRecord record)
        {
            record.Write(m_hTable, record.Id);
        }

        public void Insert(CeDbRecord record)
        {
            // Differs from Update only in passing 0 instead of the record's Id.
            record.Write(m_hTable, 0);
        }

        public void Delete(CeDbRecord record)
        {
            CeDbApi.CeDeleteRecord(m_hTable, record.Id);
        }

        public void Delete(int id)
        {
            CeDbApi.CeDeleteRecord(m_hTable, id);
        }

		public void Dispose()
		{ 
			Dispose(true);
            GC.SuppressFinalize(this);
        }
    }    
}
