/*
 * Code-behind for a resource dictionary; the constructor loads its resources from XAML.
 */
using System.Windows;

namespace ElleVo.IO.Usbl.Views
{
    public partial class Dictionary : ResourceDictionary
    {
        public Dictionary()
        {
            InitializeComponent();
        }
    }
}
