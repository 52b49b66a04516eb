/*
 * Wraps a block of packed 32-bit pixel values as a frozen WPF bitmap and exposes an opacity that
 * fades step by step. Width, Height and Data have protected setters, so a derived class must fill
 * them before calling InitInstance, which stores the color mapper and builds the image. Changes to
 * Image and Opacity raise PropertyChanged.
 */
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ElleVo.IO.TeledyneProViewer.ProViewerX.Interfaces;

namespace ElleVo.IO.TeledyneProViewer.ProViewerX.Images;

public class SonarImageModel : ISonarImage, INotifyPropertyChanged
{
    #region Members

    private BitmapSource _Image;
    private IColorMapper _ColorMapper;
    private const double IntensityStep = 0.9;
    public virtual void InitInstance(IColorMapper colormapper)
    {
        _ColorMapper = colormapper;
        CalculateImage();
    }
        #endregion Members

    #region Properties
        public BitmapSource Image => _Image;

        protected int Width { get; set; }
        protected int Height { get; set; }

        protected uint[] Data { get; set; }

        public IColorMapper ColorMapper => _ColorMapper;

        public double Opacity
    {
        get => _Opacity;
        set
        {
            _Opacity = value;
            NotifyPropertyChanged("Opacity");
        }
    }

    #endregion Properties

    #region Methods

    public void DecrementIntensity()
    {
        // Each call scales opacity by 0.9, giving 1.0, 0.9, 0.81 over the first three calls.
        Opacity *= IntensityStep;
    }

    private void CalculateImage()
    {
            // Create a bitmap and copy the data to it. 
            // The data is already organized as pixel data so no conversions are needed. 
            const int bytesPerPixel = 4;
            // Rounds the row size up to a multiple of 32 bits, then converts to bytes; for Width
            // 10: (320 + 31) & ~31 = 320 bits, or 40 bytes.
            var stride = (Width * 8 * bytesPerPixel + 31 & ~31) / 8;

            var im = BitmapSource.Create(Width, Height, 96, 96, PixelFormats.Bgr32, null, Data, stride);
            // Freezing makes the bitmap immutable so WPF can use it from other threads.
            im.Freeze();
            _Image = im;
            NotifyPropertyChanged("Image");
    }

    public void NotifyPropertyChanged(string property)
    {
        if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(property));
    }

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion Methods

    /// <summary>
    /// Starts just above 1 so that the first DecrementIntensity call lands on exactly 1.0.
    /// </summary>
    private double _Opacity = 1000 / 900.0;

}
