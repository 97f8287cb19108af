/*
 * Holds one entry's id, rank, two costs, tier, value, description, name, and per-level labels and
 * levels. FindById scans an ObjectList in order and returns the first Template whose Id equals the
 * given id, or null when none matches or the list is empty.
 */
using App.Localization;

namespace Core {
    public class Template
	{

        public short Id;
        public short Rank;
        public int[] Costs = new int[2];
        public sbyte Tier;
        public int Value;
        public string Description = StringResources.GetString5();
        public string Name;
        public string[] Labels;
        public sbyte[] Levels;
        public static Template FindById(ObjectList list, int id)
        {
            for (int count = list.GetCount(), i = 0; i < count; i++)
            {
                Template template = (Template)list.GetAt(i);
                if ((int)template.Id == id)
                {
                    return template;
                }
            }
            return null;
        }
    }
}
