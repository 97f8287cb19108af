/*
 * Wraps a public Hashtable as a key-value store. Find returns null for absent keys, and Set
 * replaces an existing entry where Hashtable.Add would throw on a duplicate.
 */
using System.Collections;
namespace Core
{
	public class HashStore
	{
		public object Find(object key)
		{
			return this.entries[key];
		}
		public void Clear()
		{
			this.entries.Clear();
		}
		public IDictionaryEnumerator GetEntries()
		{
			return this.entries.GetEnumerator();
		}
		public int GetCount()
		{
			return this.entries.Count;
		}
		public void Set(object key, object value)
		{
			if (this.entries.ContainsKey(key))
			{
				this.entries.Remove(key);
			}
			this.entries.Add(key, value);
		}
		public void Remove(object key)
		{
			this.entries.Remove(key);
		}
		public void RemoveKey(string key)
		{
			this.entries.Remove(key);
		}
		public Hashtable entries = new Hashtable();
	}
}
