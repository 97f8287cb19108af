/*
 * Holds one item's kind, level, rarity, locked and new flags, count and name.
 */
namespace Core {
    public class ItemInfo {
        public ItemInfo() { }

        public sbyte Kind;
        public sbyte Level;
        public sbyte Rarity;
        public bool IsLocked;
        public bool IsNew;
        public int Count;
        public string Name;
    }
}
