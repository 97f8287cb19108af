/*
 * Wraps an ArrayList behind index-based methods plus forwarding aliases (Access, Size, ElementAt,
 * RemoveElement). Out-of-range indexes throw as ArrayList does.
 */
using System.Collections;
namespace Core
{
	public class ObjectList
	{
		public ObjectList()
		{
			this.items = new ArrayList();
		}
		/// <summary>
		/// Keeps the given list itself, so changes through either reference show in both.
		/// </summary>
		public ObjectList(ArrayList list)
		{
			this.items = list;
		}
		public void Add(object item)
		{
			this.items.Add(item);
		}
		public int GetCount()
		{
			return this.items.Count;
		}
		public object GetAt(int index)
		{
			return this.items[index];
		}
		public void RemoveAt(int index)
		{
			this.items.RemoveAt(index);
		}
		/// <summary>
		/// Removes only the first equal item and does nothing if none matches.
		/// </summary>
		public void Remove(object item)
		{
			this.items.Remove(item);
		}
		public void SetAt(object item, int index)
		{
			this.items[index] = item;
		}
		public void Clear()
		{
			this.items.Clear();
		}
		public void InsertAt(object item, int index)
		{
			this.items.Insert(index, item);
		}
		public int Access()
		{
			return this.GetCount();
		}
		public object Access(int index)
		{
			return this.GetAt(index);
		}
		public void Access(object item)
		{
			this.Add(item);
		}
		public int Size()
		{
			return this.GetCount();
		}
		public object ElementAt(int index)
		{
			return this.GetAt(index);
		}
		public void RemoveElement(object item)
		{
			this.Remove(item);
		}
		private ArrayList items;
	}
}
