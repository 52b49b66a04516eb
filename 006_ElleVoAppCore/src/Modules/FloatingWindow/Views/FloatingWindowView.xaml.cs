/*
 * Code-behind for a WPF window whose only work is loading its XAML markup through
 * InitializeComponent.
 */
using ElleVo.AppCore.Modules.Shell.Views;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.AvalonDock;

namespace ElleVo.AppCore.Modules.FloatingWindow.Views
{
    /// <summary>
    /// Interaction logic for FloatingWorkspaceView.xaml
    /// </summary>
    public partial class FloatingWorkspaceView : Window
    {
        public FloatingWorkspaceView()
        {
            InitializeComponent();
        }
    }
}
