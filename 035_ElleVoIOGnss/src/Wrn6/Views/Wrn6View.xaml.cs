/*
 * Code-behind of a XAML view whose constructor only loads its markup.
 */
namespace ElleVo.IO.Gnss.Wrn6.Views
{
    public partial class Wrn6View
    {
        public Wrn6View()
        {
            InitializeComponent();
        }
    }
}
