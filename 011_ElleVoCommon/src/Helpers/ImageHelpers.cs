using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ElleVo.Common.Helpers;

public static class ImageHelpers
{
    /// <summary>
    /// Loads an image from a resource path such as
    /// "/ElleVo.ResourceLibrary;component/Images/Img16_16/Error.png" (relative to the application's
    /// pack URI) or from a full URI.
    /// </summary>
    public static ImageSource GetImage(string path)
    {
        var uri = Uri.IsWellFormedUriString(path, UriKind.Absolute)
            ? new Uri(path, UriKind.Absolute)
            : new Uri("pack://application:,,," + path, UriKind.Absolute);
        var image = new BitmapImage(uri);
        if (image.CanFreeze)
            image.Freeze();
        return image;
    }
}
