/*
 * Code-behind for the XAML resource dictionary that TRdiPD4Driver.Resources creates;
 * InitializeComponent loads its markup.
 */
using System.Windows;

namespace ElleVo.IO.Trdi.Views
{
    public partial class Dictionary : ResourceDictionary
    {
        public Dictionary()
        {
            InitializeComponent();
        }
    }
}
