/*
 * Packs a property's type into the low 16 bits and its id into the high 16 bits of one uint; for
 * example, id 3 gives 3 << 16 = 196608 plus the type value.
 */
using System;

namespace Dallerex.CeDb
{
	public class CeDbPropertyID
	{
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
			return (CeDbType)(propid & 0xffff);
		}
		
		/// <summary>
		/// The id is the high 16 bits.
		/// </summary>
		public static ushort GetId (uint propid)
		{
			return (ushort)((propid & 0xffff0000) >> 16);
		}
	}
}
