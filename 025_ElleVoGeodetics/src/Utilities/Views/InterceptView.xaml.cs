using System.Windows.Controls;

namespace ElleVo.Geodetics.Utilities.Views
{
    public partial class InterceptView : UserControl
    {
        public InterceptView()
        {
            // Builds the controls declared in XAML; named elements are null until this returns.
            InitializeComponent();
        }
    }
}
