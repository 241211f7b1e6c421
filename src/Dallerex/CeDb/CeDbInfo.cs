/*
 * Wraps a fixed 120-byte buffer laid out for the native database-information calls, with typed
 * properties that read and write fields at fixed offsets: flags at 0, a 64-byte UTF-16 name at 4,
 * type at 68, a record count at 72 and a sort-order count at 74. The implicit byte[] conversion
 * hands out the buffer itself, so native calls fill or read this object directly.
 */
using System;
using System.Text;

namespace Dallerex.CeDb
{
	public class CeDbInfo
	{
		private byte[] m_data = new byte[120];

		public CeDbInfo()
		{
		}

		public CeDbInfo(byte[] data, int iOffset)
		{
			System.Buffer.BlockCopy(data, iOffset, m_data, 0, 120);
		}

		public void Clear()
		{
			System.Array.Clear(m_data, 0, m_data.Length);
		}

		public CeDbValidFlags Flags
		{
			get
			{
				return (CeDbValidFlags)System.BitConverter.ToUInt32(m_data, 0);
			}
			set
			{
				byte[] data = System.BitConverter.GetBytes ((uint)value);
				System.Buffer.BlockCopy(data, 0, m_data, 0, 4);
			}
		}

		public string Name
		{
			get
			{
				string str = System.Text.Encoding.Unicode.GetString(m_data, 4, 64);
				char[] trimChars = { '\0',' ' };
				return str.Trim(trimChars);
			}
			set
			{
				string str;
				// Keeps at most 31 characters plus a terminating NUL, so no more than 64 bytes are
				// written and the name field is never overrun; a 40-character name, for example,
				// is cut to 31 characters and writes 64 bytes.
				if (value.Length > 31)
					str = value.Substring(0, 31) + '\0';
				else
					str = value + '\0';
				byte[] convert = System.Text.Encoding.Unicode.GetBytes(str);
				System.Buffer.BlockCopy(convert, 0, m_data, 4, convert.Length);
			}
		}

		public int Type
		{
			get
			{
				return System.BitConverter.ToInt32(m_data, 68);
			}
			set
			{
				byte[] data = System.BitConverter.GetBytes(value);
				System.Buffer.BlockCopy(data, 0, m_data, 68, sizeof(int));
			}
		}

		public ushort NumRecords
		{
			get
			{
				return System.BitConverter.ToUInt16(m_data, 72);
			}
		}

		public ushort SortOrderCount
		{
			get
			{
				return System.BitConverter.ToUInt16(m_data, 74);
			}
			set
			{
				byte[] data = System.BitConverter.GetBytes(value);
				System.Buffer.BlockCopy(data, 0, m_data, 74, sizeof(ushort));
			}
		}

		public static implicit operator byte[] (CeDbInfo info)
		{
			return info.m_data;
		}
	}
}
