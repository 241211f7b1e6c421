/*
 * Holds one database property as the 16-byte native property entry plus, for strings and blobs, a
 * separate data array. Bytes 0-3 of the entry hold the property id, whose low half selects the
 * type, and scalar values sit from byte 8. CeDbRecord copies entries and data into one buffer on
 * write and rebuilds properties from a read buffer with the byte[] constructor.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Dallerex.CeDb
{
	public class CeDbProperty
	{
		uint m_propid;
		byte[] m_prop = new byte[16];
		byte[] m_data = null;
		
		public CeDbProperty (uint propid)
		{
			System.BitConverter.GetBytes (propid).CopyTo (m_prop, 0);
			m_propid = propid;
		}
		
		public CeDbProperty (CeDbType type, ushort id)
		{
			m_propid = CeDbPropertyID.Create (type, id);
			System.BitConverter.GetBytes (m_propid).CopyTo (m_prop, 0);
		}
		
		/// <summary>
		/// For a blob, bytes 8-11 of the entry give the size and bytes 12-15 the data offset; for a
		/// string the two are the other way round, matching where CeDbRecord.Write places the
		/// offset. Offsets count from the start of data, not from iOffset.
		/// </summary>
		public CeDbProperty (byte[] data, int iOffset)
		{
			int nOffset = 0;
			int nSize = 0;
			m_propid = CeDbPropertyID.Create (data, iOffset);
			System.Buffer.BlockCopy (data, iOffset, m_prop, 0, 16);
			switch (CeDbPropertyID.GetCeDbType (m_propid))
			{
			case CeDbType.Blob:
				nSize = System.BitConverter.ToInt32 (data, iOffset + 8);
				nOffset = System.BitConverter.ToInt32 (data, iOffset + 12);
				m_data = new byte[nSize];
				System.Buffer.BlockCopy (data, nOffset, m_data, 0, nSize);
				break;
			case CeDbType.String:
				nSize = System.BitConverter.ToInt32 (data, iOffset + 12);
				nOffset = System.BitConverter.ToInt32 (data, iOffset + 8);
				m_data = new byte[nSize];
				System.Buffer.BlockCopy (data, nOffset, m_data, 0, nSize);
				break;
			default:
				m_data = null;
				break;
			}
		}
		
		public uint PropID
		{
			get
			{
				return m_propid;
			}
		}
		
		public int DataSize
		{
			get
			{
				if (m_data == null)
					return 0;
				else
					return m_data.Length;
			}
		}
		
		/// <summary>
		/// Decodes by the type held in the property id, which no SetValue changes. A string has its
		/// trailing NULs trimmed and gives an empty string when unset, a blob returns the stored
		/// array itself, and an unknown type throws.
		/// </summary>
		public object GetValue()
		{
			switch (CeDbPropertyID.GetCeDbType(m_propid))
			{
			case CeDbType.Int16:
				return System.BitConverter.ToInt16 (m_prop, 8);
			case CeDbType.UInt16:
				return System.BitConverter.ToUInt16 (m_prop, 8);
			case CeDbType.Int32:
				return System.BitConverter.ToInt32 (m_prop, 8);
			case CeDbType.UInt32:
				return System.BitConverter.ToUInt32 (m_prop, 8);
			case CeDbType.Double:
				return System.BitConverter.ToDouble (m_prop, 8);
			case CeDbType.Bool:
				return System.BitConverter.ToBoolean (m_prop, 8);
			case CeDbType.FileTime:
				return System.DateTime.FromFileTime (System.BitConverter.ToInt64 (m_prop, 8));
			case CeDbType.String:
				if (m_data == null)
					return "";
				char[] chTrim = { '\0' };
				return System.Text.Encoding.Unicode.GetString (m_data, 0, m_data.Length).TrimEnd (chTrim);
			case CeDbType.Blob:
				return m_data;
			}
			throw new System.InvalidCastException ("Invalid data type");
		}
		
		public void SetValue (string strValue)
		{
			// The added NUL counts toward DataSize; for example "Ann" becomes 4 UTF-16 characters,
			// 8 bytes.
			string str = strValue + '\0';
			m_data = System.Text.Encoding.Unicode.GetBytes (str);
		}
		
		public void SetValue (byte[] data)
		{
			m_data = data;
			System.BitConverter.GetBytes (data.Length).CopyTo (m_prop, 8);
		}
		
		public void SetValue (int nValue)
		{
			System.BitConverter.GetBytes (nValue).CopyTo (m_prop, 8);
		}
		
		public void SetValue (uint nValue)
		{
			System.BitConverter.GetBytes (nValue).CopyTo (m_prop, 8);
		}
		
		public void SetValue (System.DateTime dateTime)
		{
			System.BitConverter.GetBytes(dateTime.ToFileTime()).CopyTo (m_prop, 8);
		}
		
		public void SetValue (double dblValue)
		{
			System.BitConverter.GetBytes (dblValue).CopyTo (m_prop, 8);
		}
		
		public byte[] GetPropBytes()
		{
			return m_prop;
		}
		
		public byte[] GetDataBytes()
		{
			return m_data;
		}
	}
}
