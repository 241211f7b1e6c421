/*
 * A dictionary of CeDbProperty objects keyed by their uint property id and backed by a
 * HybridDictionary, to which the IDictionary members pass straight through. CeDbRecord fills it
 * when reading and walks Values when writing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Dallerex.CeDb
{
	public class CeDbPropertyCollection : IDictionary
	{
		private HybridDictionary m_mapProp;

		public CeDbPropertyCollection ()
		{
			m_mapProp = new HybridDictionary();
		}

		public void Add (CeDbProperty propVal)
		{
			// Throws ArgumentException if a property with the same id is already present; the
			// indexer setter replaces the entry instead.
			m_mapProp.Add (propVal.PropID, propVal);
		}

		public CeDbProperty this[uint propid] {
			get {
				// Returns null for a missing id. Keys are boxed uint values, so a lookup through
				// the object indexer with an int of the same number does not find them.
				return m_mapProp[propid] as CeDbProperty;
			}

			set {
				m_mapProp[propid] = value;
			}
		}

		public void Clear()
		{
			m_mapProp.Clear ();
		}

		public bool Contains (uint propid)
		{
			return m_mapProp.Contains (propid);
		}
		
		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}
		
		public IDictionaryEnumerator GetEnumerator()
		{
			return m_mapProp.GetEnumerator();
		}
		
		object IDictionary.this[object key]
		{
			get
			{
				return m_mapProp[key];
			}
			set
			{
				m_mapProp[key] = value;
			}
		}
		
		public void Remove ( object key )
		{
			m_mapProp.Remove (key);
		}
		
		bool IDictionary.Contains(object key)
		{
			return m_mapProp.Contains (key);
		}
		
		public ICollection Values
		{
			get
			{
				return m_mapProp.Values;
			}
		}
		
		void IDictionary.Add ( object key, object value )
		{
			m_mapProp.Add (key, value);
		}
		
		public ICollection Keys
		{
			get
			{
				return m_mapProp.Keys;
			}
		}

		public bool IsFixedSize
		{
			get
			{
				return m_mapProp.IsFixedSize;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return m_mapProp.IsSynchronized;
			}
		}
	
		public int Count
		{
			get
			{
				return m_mapProp.Count;
			}
		}
		
		public void CopyTo (Array array, int index)
		{
			m_mapProp.CopyTo (array, index);
		}
	
		public object SyncRoot
		{
			get
			{
				return m_mapProp.SyncRoot;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}
}
