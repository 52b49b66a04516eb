using System.Windows.Controls;

namespace ElleVo.IO.Rov.Arado.Views
{
    public partial class AradoSentenceView : UserControl
    {
        /// <summary>
        /// Builds the controls declared in the XAML; no code of its own.
        /// </summary>
        public AradoSentenceView()
        {
            InitializeComponent();
        }
    }
}
