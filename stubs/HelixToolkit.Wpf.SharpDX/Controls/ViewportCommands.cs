// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): ViewportCommands, the routed commands of the view's gestures.
using System.Windows.Input;

namespace HelixToolkit.Wpf.SharpDX
{
    public static class ViewportCommands
    {
        public static RoutedCommand SetTarget { get; } = new RoutedCommand(nameof(SetTarget), typeof(ViewportCommands));

        public static RoutedCommand Pan { get; } = new RoutedCommand(nameof(Pan), typeof(ViewportCommands));

        public static RoutedCommand Rotate { get; } = new RoutedCommand(nameof(Rotate), typeof(ViewportCommands));
    }
}
