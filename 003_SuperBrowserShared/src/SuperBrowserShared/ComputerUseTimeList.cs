using System.Collections.Generic;

namespace SuperBrowserShared
{
    /// <summary>
    /// Computer-use sessions in the order they were added.
    /// </summary>
    public class ComputerUseTimeList
    {
        private readonly List<ComputerUseTimeItem> items = new List<ComputerUseTimeItem>();

        public void AddItem(ComputerUseTimeItem item)
        {
            lock (items)
                items.Add(item);
        }

        public ComputerUseTimeItem GetItem(int index)
        {
            // Each call locks on its own. A count read followed by GetItem can see a list that
            // changed in between. An index out of range throws ArgumentOutOfRangeException.
            lock (items)
                return items[index];
        }

        public int GetCount()
        {
            lock (items)
                return items.Count;
        }
    }
}
