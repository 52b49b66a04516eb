namespace ElleVo.Common.ViewModel
{
    /// <summary>
    /// Base of the view models shown as items of a docking layout (tools and documents).
    /// </summary>
    public abstract class DockingItemViewModelBase : ViewModelBase
    {
    }
}
