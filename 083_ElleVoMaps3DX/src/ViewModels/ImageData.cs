using System;
using System.IO;
using System.Windows.Media.Imaging;
using ElleVo.Common.ViewModel;

namespace ElleVo.Maps3DX.ViewModels
{
    /// <summary>
    /// Represents a single image slide with optional caption.
    /// Stores the image as an array of bytes for minimal memory usage,
    /// converting to BitmapImage on demand with a lazy load.
    /// </summary>
    public class ImageData : BindableObject
    {
        /// <summary>
        /// Decoded on first access, so pages that are never shown keep only their PNG bytes.
        /// </summary>
        private Lazy<BitmapImage> _lazyBitmapImage;
        private string _title;
        private string _caption;

        // Convert byte[] to BitmapImage
        private static BitmapImage ConvertBytesToBitmapImage(byte[] imageBytes) {
            // OnLoad reads all pixels during EndInit, so the image stays valid after the stream is
            // disposed at the end of this method.
            using var memoryStream = new MemoryStream(imageBytes);
            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.StreamSource = memoryStream;
            bitmapImage.EndInit();
            return bitmapImage;
        }

        /// <summary>
        /// Constructor with title and caption.
        /// </summary>
        /// <param name="title">The image's title.</param>
        /// <param name="caption">The caption text for the slide.</param>
        /// <param name="imagePng">The image as PNG-encoded bytes.</param>
        public ImageData(string title, string caption, byte[] imagePng) {
            Title = title;
            Caption = caption;
            ImagePng = imagePng;
            // Captures the constructor argument, so the bitmap always shows the bytes given here;
            // ImagePng has no setter and cannot diverge.
            _lazyBitmapImage = new (() => ConvertBytesToBitmapImage(imagePng));
        }

        /// <summary>
        /// Bindable property for the image's title.
        /// </summary>
        public string Title {
            get => _title;
            set {
                // Skips the change notification when the value is the same, including null to
                // null.
                if (value == _title)
                    return;
                _title = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Bindable property for the caption to display above the image.
        /// </summary>
        public string Caption {
            get => _caption;
            set {
                if (value == _caption)
                    return;
                _caption = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Property holding the image as a byte[] that maximizes memory savings.
        /// </summary>
        public byte[] ImagePng { get; }

        /// <summary>
        /// Bindable property holding the image as a BitmapImage for UI binding.
        /// </summary>
        public BitmapImage Image => _lazyBitmapImage.Value;
    }
}
