using System.Collections;
namespace Core
{
	public class ObjectList
	{
		public ObjectList()
		{
			this.items = new ArrayList();
		}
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
		private ArrayList items;
	}
}
