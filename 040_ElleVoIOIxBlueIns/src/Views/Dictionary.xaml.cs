/*
 * Code-behind for a resource dictionary; its constructor only loads the XAML entries.
 */
using System.Windows;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class Dictionary : ResourceDictionary
    {
        public Dictionary()
        {
            InitializeComponent();
        }
    }
}
