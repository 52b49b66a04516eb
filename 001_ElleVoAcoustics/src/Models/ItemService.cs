using System.Collections.ObjectModel;

namespace ElleVo.Acoustics.Models
{
    /// <summary>
    /// Holds the items of one kind that the module serves (e.g. the real-time LBL arrays) and
    /// notifies when they change.
    /// </summary>
    public class ItemService<T> : ObservableCollection<T>
    {
    }
}
