/*
 * Code-behind for the XAML resource dictionary that ValeportSV returns as Resources.
 */
using System.Windows;

namespace ElleVo.IO.ValeportSV.Views
{
    public partial class Dictionary : ResourceDictionary
    {
        public Dictionary()
        {
            InitializeComponent();
        }
    }
}
