/*
 * Holds a titled, captioned PNG and builds a WPF BitmapImage from its bytes the first time Image
 * is read, reusing that image afterwards. Title and Caption raise change notification only when
 * the new string differs from the stored one.
 */
using System;
using ElleVo.Common.ViewModel;

namespace ElleVo.Maps.ViewModels
{
    public class ImageData : BindableObject
    {
        public ImageData(string title, string caption, byte[] imagePng)
        {
            Title = title;
            Caption = caption;
            ImagePng = imagePng;

            // The factory uses the constructor argument; Lazy runs it once on the first read of
            // Image and hands the cached result to every later read.
            _lazyBitmapImage = new Lazy<System.Windows.Media.Imaging.BitmapImage>(
                valueFactory: () =>
                {
                    return ConvertBytesToBitmapImage(imagePng);
                });
        }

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

        public byte[] ImagePng { get; }

        public System.Windows.Media.Imaging.BitmapImage Image
        {
            get
            {
                return _lazyBitmapImage.Value;
            }
        }

        /// <summary>
        /// Expensive visual operation, which accesses only when 'Image' is accessed.
        /// And it caches result for later ref.
        /// </summary>
        private Lazy<System.Windows.Media.Imaging.BitmapImage> _lazyBitmapImage;

        /// <summary>
        /// Decodes the bytes through a memory stream that is disposed before the method returns.
        /// </summary>
        private static System.Windows.Media.Imaging.BitmapImage ConvertBytesToBitmapImage(byte[] imageBytes)
        {
            using (var ms = new System.IO.MemoryStream(imageBytes))
            {
                var image = new System.Windows.Media.Imaging.BitmapImage();
                image.BeginInit();
                // OnLoad makes EndInit read the whole stream into the image, so the image stays
                // usable after the using block disposes the stream; with deferred loading it would
                // reach for a closed stream later.
                image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                image.StreamSource = ms;
                image.EndInit();
                return image;
            }
        }

        private string _title;
        private string _caption;
    }
}
