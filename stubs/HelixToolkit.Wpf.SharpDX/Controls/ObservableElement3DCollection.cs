// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): ObservableElement3DCollection, the child list of a group.
using System.Collections.ObjectModel;

namespace HelixToolkit.Wpf.SharpDX
{
    public class ObservableElement3DCollection : ObservableCollection<Element3D>
    {
    }
}
