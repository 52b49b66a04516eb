/*
 * Code-behind of a WPF resource dictionary; construction only loads its XAML.
 */
using System.Windows;

namespace ElleVo.IO.NmeaInput.Views
{
    public partial class Dictionary : ResourceDictionary
    {
        public Dictionary()
        {
            InitializeComponent();
        }
    }
}
