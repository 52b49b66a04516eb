using System.Windows.Controls;

namespace ElleVo.IO.Rov.Arado.Views
{
    public partial class AradoConfigView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the paired XAML; the view adds no code.
        /// </summary>
        public AradoConfigView()
        {
            InitializeComponent();
        }
    }
}
