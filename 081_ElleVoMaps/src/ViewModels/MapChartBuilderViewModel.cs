/*
 * Drives a dialog that shows a map, lets the user frame a view and turns the map into PNG images.
 * The MapViewModel it creates is activated and deactivated along with this screen, and once its
 * view attaches the map is zoomed to the window passed in. CaptureAsync adds an image with the
 * current Title and Caption to ImageDataCollection on each call, while Ok renders one final image
 * into PngImageBytes and closes with a true result; Cancel closes with false.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using ElleVo.Maps.Views;

namespace ElleVo.Maps.ViewModels
{
    public class MapChartBuilderViewModel : Screen
    {
        private readonly Rect _initialMapWindow;

        private readonly double _imageDpi;

        private MapView _mapView;

        public ObservableCollection<ImageData> ImageDataCollection { get; } = new ObservableCollection<ImageData>();

        public MapChartBuilderViewModel(Rect mapWindow, string configFilePath, double imageDpi)
        {
            DisplayName = "Configure Report Map";

            _imageDpi = imageDpi;
            MapViewModel = new MapViewModel() { ConfigFilePath = configFilePath };

            _initialMapWindow = mapWindow;

            // Through Caliburn.Micro, the child map screen follows this screen's activation and
            // deactivation.
            MapViewModel.ActivateWith(this);
            MapViewModel.DeactivateWith(this);

            MapViewModel.ViewAttached += OnMapViewAttached;
        }

        private void OnMapViewAttached(object sender, ViewAttachedEventArgs e)
        {
            _mapView = e.View as MapView;
            // The Y origin is negated while the other values pass unchanged, e.g. a window
            // Rect(100, 200, 50, 40) zooms to (100, -200, 50, 40).
            MapViewModel.Map.ZoomWindow(new Rect(_initialMapWindow.X, -_initialMapWindow.Y, _initialMapWindow.Width, _initialMapWindow.Height));
        }

        public MapViewModel MapViewModel { get; }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                if (value == _title)
                    return;
                _title = value;
                NotifyOfPropertyChange(nameof(Title));
            }
        }

        public string Caption
        {
            get
            {
                return _caption;
            }
            set
            {
                if (value == _caption)
                    return;
                _caption = value;
                NotifyOfPropertyChange(nameof(Caption));
            }
        }

        /// <summary>
        /// Pixel size scales the map's device-independent size, 96 units per inch, by dpi; an 800
        /// by 600 map at 300 dpi gives 2500 by 1875 pixels, with fractions truncated.
        /// </summary>
        public byte[] RenderPng(double dpi = 300.0)
        {
            var map = MapViewModel.Map;

            var bmp = new RenderTargetBitmap((int)(map.ActualWidth * dpi / 96), (int)(map.ActualHeight * dpi / 96), dpi, dpi, PixelFormats.Pbgra32);
            bmp.Render(map);

            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bmp));
            using (var memoryStream = new MemoryStream())
            {
                encoder.Save(memoryStream);
                return memoryStream.ToArray();
            }
        }

        public byte[] PngImageBytes { get; private set; }

        public int ImageCount => ImageDataCollection.Count;

        public Task CaptureAsync()
        {
            // Runs synchronously and returns a finished task; PngImageBytes ends up holding the
            // latest capture.
            PngImageBytes = RenderPng(300.0);
            ImageDataCollection.Add(new ImageData(Title, Caption, PngImageBytes));
            return Task.CompletedTask;
        }

        public void Ok()
        {
            PngImageBytes = RenderPng(300.0);
            TryClose(true);
        }

        public void Cancel()
        {
            TryClose(false);
        }

        private string _title;
        private string _caption;
    }
}
