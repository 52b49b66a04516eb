/*
 * Code-behind for a XAML resource dictionary; the constructor loads its markup through
 * InitializeComponent.
 */
namespace ElleVo.IO.LodestarInput.Views
{
    using System.Collections.Generic;
    using System.Windows;
 
    public partial class Dictionary : ResourceDictionary
    {
        public Dictionary()
        {
            InitializeComponent();
        }
    }
}
