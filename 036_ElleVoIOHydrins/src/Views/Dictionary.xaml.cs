/*
 * Code-behind for the XAML resource dictionary that Hydrins.Resources builds once; the constructor
 * loads its markup.
 */
#pragma warning disable 1591
// Partial class to provide namespace

using System.Windows;
using System.Windows.Controls;
using ElleVo.Common.Commands;
using ElleVo.IO.Hydrins.ViewModels;
using ElleVo.IO.Hydrins.LocalizedResources;

namespace ElleVo.IO.Hydrins.Views
{
    public partial class Dictionary
    {
        public Dictionary()
        {
            this.InitializeComponent();
        }
    }
}
