using System.Windows.Controls;

namespace ElleVo.Geodetics.Utilities.Views
{
    public partial class FileConversionTargetView : UserControl
    {
        public FileConversionTargetView()
        {
            // Builds the controls declared in XAML; named elements are null until this returns.
            InitializeComponent();
        }
    }
}
