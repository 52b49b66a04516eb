/*
 * WPF bitmap view of a sonar image with its color mapper, opacity and an intensity decrement.
 */
using System.Windows.Media.Imaging;

namespace ElleVo.IO.TeledyneProViewer.ProViewerX.Interfaces
{
    public interface ISonarImage
    {
        BitmapSource Image { get; }
        IColorMapper ColorMapper { get; }
        void DecrementIntensity();
        double Opacity { get; set; }
    }
}
