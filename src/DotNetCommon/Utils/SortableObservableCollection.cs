using System.Collections.ObjectModel;

namespace DotNetCommon.Utils
{
    /// <summary>
    /// The ObservableCollection the image catalog and the backup task list keep their items in.
    /// </summary>
    public class SortableObservableCollection<T> : ObservableCollection<T>
    {
    }
}
