/*
 * Plain data record of category, order, label, amount and kind, with no behavior.
 */
namespace Core
{
    public class Slot
    {
        public short Category;
        public short Order;
        public string Label;
        public int Amount;
        public sbyte Kind;
    }
}
