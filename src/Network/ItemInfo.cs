/*
 * Value type grouping a title, a tag array and an integer priority; copies share the same Tags
 * array.
 */
using Core;
namespace Network
{
	public struct ItemInfo
	{
		public string Title;

		public string[] Tags;

		public int Priority;
	}
}
