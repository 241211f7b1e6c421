using System;

namespace Dallerex.CeDb
{
    /// <summary>
    /// Owns a database volume identifier; when a volume was mounted, disposing or finalizing
    /// unmounts it once.
    /// </summary>
    public class CeDbVolume : IDisposable
    {
        private CEGUID m_ceguid;
        private bool   m_bMount;
		private bool   m_bDisposed;

		public CeDbVolume()
        {
            m_ceguid = CEGUID.InvalidGuid();
            m_bMount = false;
            m_bDisposed = false;
        }

		~CeDbVolume()
		{
			Dispose(false);
		}

		protected virtual void Dispose(bool bDisposing)
		{ 
			if(!m_bDisposed)
			{
				// Runs at most once; later Dispose calls only set the flag again.
				Unmount();
			}
			m_bDisposed = true;
		}

        public bool IsMounted 
        {
            get { return m_bMount; }
        }

        public void UseSystem()
        {
            // The system volume is not mounted, so a later Unmount leaves it alone.
            Unmount();           
            m_ceguid = CEGUID.SystemGuid();
            m_bMount = false;
        }

        public void Mount(string strFileName, FileFlags flags)
        {
            // The identifier is written in place, so a failed mount leaves IsMounted false and
            // raises no error.
            // A volume mounted before is unmounted first.
            Unmount();
            if (CeDbApi.CeMountDBVol(ref m_ceguid, strFileName, flags))
            {
                m_bMount = true; 
            }
        }

        public void Unmount()
        {
            // Does nothing unless Mount succeeded.
            if (m_bMount)
                CeDbApi.CeUnmountDBVol(ref m_ceguid);
            m_bMount = false;
        }

        public CEGUID CeGuid 
        {
            get { return m_ceguid; }
        }

		public void Dispose()
		{ 
			Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public class CeDbException : SystemException 
    {
        public CeDbException(string strMessage) : base(strMessage) 
        {
        }
    }
}
