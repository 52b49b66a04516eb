/*
 * Code-behind of NereusSentenceView; its constructor only loads the XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Rov.Nereus.Views
{
    public partial class NereusSentenceView : UserControl
    {
        public NereusSentenceView()
        {
            InitializeComponent();
        }
    }
}
