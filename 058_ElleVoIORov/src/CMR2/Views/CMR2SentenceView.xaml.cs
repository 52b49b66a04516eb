using System.Windows.Controls;

namespace ElleVo.IO.Rov.CMR2.Views
{
    public partial class CMR2SentenceView : UserControl
    {
        /// <summary>
        /// Loads the markup for this sentence view; it adds no code.
        /// </summary>
        public CMR2SentenceView()
        {
            InitializeComponent();
        }
    }
}
