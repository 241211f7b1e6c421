/*
 * Fetches native information about one object id on a volume into a 544-byte buffer, throwing with
 * the last Win32 error if the call fails. The buffer is then read as database info starting at
 * byte 4.
 */
using System;
using System.Runtime.InteropServices;

namespace Dallerex.CeDb
{
    public class CeOidInfo 
    {
        private byte[] m_data = new byte[512 + 32];

        public CeOidInfo(CEGUID ceguid, int oid)
        {
            if (!CeDbApi.CeOidGetInfoEx(ref ceguid, oid, m_data))
                throw new InvalidOperationException("CeOidGetInfoEx failed. Last error=" + Marshal.GetLastWin32Error());
        }

        public CeDbInfo GetCeDbInfo()
        {
            return new CeDbInfo(m_data, 4);
        }
    }
}
