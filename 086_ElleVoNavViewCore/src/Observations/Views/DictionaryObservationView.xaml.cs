/*
 * Code-behind for the dictionary observation view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class DictionaryObservationView : UserControl
    {
        public DictionaryObservationView()
        {
            InitializeComponent();
        }
    }
}
