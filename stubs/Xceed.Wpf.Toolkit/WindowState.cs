// Stand-in for Xceed.Wpf.Toolkit: whether a toolkit child window is open or closed.
namespace Xceed.Wpf.Toolkit
{
    public enum WindowState
    {
        Closed,
        Open
    }
}
