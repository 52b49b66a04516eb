/*
 * Code-behind for the NmeaCydarix view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class NmeaCydarixView : UserControl
    {
        public NmeaCydarixView()
        {
            InitializeComponent();
        }
    }
}
