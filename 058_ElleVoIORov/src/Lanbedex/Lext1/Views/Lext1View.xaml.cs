/*
 * Code-behind of Lext1View; the constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Rov.Lanbedex.Lext1.Views
{
    public partial class Lext1View : UserControl
    {
        public Lext1View()
        {
            InitializeComponent();
        }
    }
}
