/*
 * Code-behind for the XAML resource dictionary that the device's Resources property loads.
 */
using System.Windows;

namespace ElleVo.IO.IxseaOctans.Views
{
    public partial class Dictionary : ResourceDictionary
    {
        public Dictionary() => this.InitializeComponent();
    }
}
