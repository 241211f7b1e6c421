using System;

namespace Dallerex.CeDb
{
	public class CeDbPropertyID
	{
		/// <summary>
		/// Type in the low 16 bits, id in the high: type 2, id 5 gives 0x00050002.
		/// </summary>
		public static uint Create (CeDbType type, ushort id)
		{
			return (uint)type + ((uint)id << 16); 
		}
		
		public static uint Create (byte[] data, int iOffset)
		{
			return System.BitConverter.ToUInt32 (data, iOffset);
		}
		
		public static CeDbType GetCeDbType (uint propid)
		{
			return (CeDbType)(ushort)(propid & 0xffff);
		}
		
		/// <summary>
		/// Only bits 16 to 27 are kept.
		/// </summary>
		public static ushort GetId (uint propid)
		{
			return (ushort)((propid & 0x0fff0000) >> 16);
		}
	}
}
