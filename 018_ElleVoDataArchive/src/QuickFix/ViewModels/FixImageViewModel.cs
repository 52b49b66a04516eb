/*
 * Shows a FixImage by its name and builds a BitmapSource from the image's raw Data bytes for
 * display.
 */
using System;
using ElleVo.Common.VideoCommon;
using ElleVo.Common.ViewModel;
using ElleVo.DataArchive.DataModels;

namespace ElleVo.DataArchive.QuickFix.ViewModels
{
    internal class FixImageViewModel : BindableObject
    {
        private readonly Lazy<System.Windows.Media.Imaging.BitmapSource> lazyBitmapSource;

        public FixImageViewModel(FixImage fixImage)
        {
            FixImage = fixImage;
            // Lazy waits until BitmapSource is first read to decode the bytes, then caches the
            // result, so an image that is never viewed is never decoded.
            lazyBitmapSource = new Lazy<System.Windows.Media.Imaging.BitmapSource>(() => ImageExtensions.BytesToImageSource(fixImage.Data));
        }

        public FixImage FixImage { get; }

        public string Name => FixImage.Name;

        public System.Windows.Media.Imaging.BitmapSource BitmapSource => lazyBitmapSource.Value;
    }
}
