using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DotNetCommon.Utils
{
    /// <summary>
    /// An ObservableCollection that can reorder its items in place; each moved item raises a Move
    /// change, so bound lists keep their item containers.
    /// </summary>
    public class SortableObservableCollection<T> : ObservableCollection<T>
    {
        public SortableObservableCollection()
        {
        }

        public SortableObservableCollection(IEnumerable<T> items) : base(items)
        {
        }

        public void Sort<TKey>(Func<T, TKey> keySelector, bool descending = false)
        {
            var sorted = descending ? this.OrderByDescending(keySelector).ToList() : this.OrderBy(keySelector).ToList();
            for (int i = 0; i < sorted.Count; i++)
            {
                // Searched from i on, so equal items already placed are not taken again.
                int oldIndex = i;
                while (!EqualityComparer<T>.Default.Equals(this[oldIndex], sorted[i]))
                    oldIndex++;
                if (oldIndex != i)
                    Move(oldIndex, i);
            }
        }
    }
}
