using System.Windows.Controls;

namespace ElleVo.IO.Rov.CMR2.Views
{
    public partial class CMR2ConfigView : UserControl
    {
        /// <summary>
        /// InitializeComponent builds the XAML-declared controls; nothing else happens here.
        /// </summary>
        public CMR2ConfigView()
        {
            InitializeComponent();
        }
    }
}
