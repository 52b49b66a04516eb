using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using ElleVo.Maps3DX.Views;
using HelixToolkit.Wpf.SharpDX;

namespace ElleVo.Maps3DX.ViewModels
{
    /// <summary>
    /// Each Capture adds one page built from the current Title, Caption and map render. Ok renders
    /// once more into PngImageBytes without adding a page.
    /// </summary>
    public class Map3DxChartBuilderViewModel : Screen
    {
        private readonly Rect _initialMapWindow;
        private readonly double _imageDpi;
        // Title and caption of the form
        private string _title;
        private string _caption;

        public ObservableCollection<ImageData> ImageDataCollection { get; } = [];
        /// <summary>
        /// mapWindow and imageDpi are only stored here; rendering takes neither of them.
        /// </summary>
        public Map3DxChartBuilderViewModel(Rect mapWindow, string configFilePath, double imageDpi)
        {
            DisplayName = "Configure Report 3D Map";
            _imageDpi = imageDpi;
            MapViewModel = new Map3DxViewModel {
                ConfigFilePath = configFilePath
            };
            _initialMapWindow = mapWindow;
            // Tying activation both ways makes the embedded map view model follow this dialog's
            // lifecycle.
            MapViewModel.ActivateWith(this);
            MapViewModel.DeactivateWith(this);
            MapViewModel.ViewAttached += OnMapViewAttached;
        }

        /// <summary>
        /// Set when Caliburn attaches the map view; it stays null until that happens.
        /// </summary>
        Map3DxView _mapView;
        void OnMapViewAttached(object sender, ViewAttachedEventArgs e)
        {
            _mapView = e.View as Map3DxView;
        }
        /// <summary>
        /// The 3D Map for the chart
        /// </summary>
        public Map3DxViewModel MapViewModel { get; }

        /// <summary>
        /// Gets or sets the Title for the chart.
        /// </summary>
        public string Title
        {
            get => _title;
            set
            {
                if (value == _title)
                    return;
                _title = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Gets or sets the Caption for the chart.
        /// </summary>
        public string Caption
        {
            get => _caption;
            set
            {
                if (value == _caption)
                    return;
                _caption = value;
                NotifyOfPropertyChange();
            }
        }


        /// <summary>
        /// dpi is not used; the resolution comes from whatever RenderBitmap produces.
        /// </summary>
        public byte[] RenderPng(double dpi = 300.0) {
            // Reads through Map3D.MapControl, so it needs the map view to be loaded before Capture
            // or Ok is used.
            var bitmapSource = MapViewModel.Map3D.MapControl.RenderBitmap();

            // Save BitmapSource to a byte array (PNG encoding)
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmapSource));

            using var memoryStream = new MemoryStream();
            encoder.Save(memoryStream);
            return memoryStream.ToArray();
        }


        public byte[] PngImageBytes { get; private set; }


        /// <summary>
        /// Gets the number of slides.
        /// </summary>
        public int ImageCount => ImageDataCollection.Count;


        /// <summary>
        /// Captures the current contents of the map and adds it to the collection
        /// </summary>
        /// <returns>A task object to support the async/await pattern.</returns>
        /// <remarks>
        /// This method saves the <see cref="Title"/> and <see cref="Caption"/>
        /// to a bound <see cref="ImageDataCollection"/>.
        /// </remarks>
        public Task CaptureAsync() {
            // Each page gets its own byte array, and PngImageBytes keeps only the most recent
            // render.
            PngImageBytes = RenderPng();
            ImageDataCollection.Add(new (Title, Caption, PngImageBytes));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Captures the current map image and closes the chart builder with a positive result.
        /// </summary>
        public void Ok() {
            // Stores a final render for the caller to read after the dialog closes with true.
            PngImageBytes = RenderPng();
            TryClose(true);
        }

        /// <summary>
        /// Closes the chart builder without capturing an image.
        /// </summary>
        public void Cancel() {
            TryClose(false);
        }
    }
}
