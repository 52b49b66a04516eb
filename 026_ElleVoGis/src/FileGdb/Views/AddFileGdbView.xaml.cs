using System.Windows.Controls;

namespace ElleVo.Gis.FileGdb.Views
{
    public partial class AddFileGdbView : UserControl
    {
        public AddFileGdbView()
        {
            // Builds the controls declared in XAML; named elements are null until this returns.
            InitializeComponent();
        }
    }
}
