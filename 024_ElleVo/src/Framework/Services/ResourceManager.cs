/*
 * An MEF-exported IResourceManager that loads embedded WPF resources as streams and decodes them
 * into frozen bitmaps. It returns null instead of throwing when a resource is missing or
 * unreadable.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace ElleVo.Framework.Services
{
    [Export(typeof(IResourceManager))]
    public class ResourceManager : IResourceManager
    {
        public Stream GetStream(string relativeUri, string assemblyName)
        {
            try
            {
                // Tries the assembly-qualified form first, so "Images/a.png" in "Tools" becomes
                // "Tools;component/Images/a.png". It then tries the bare relative URI; any
                // exception yields null.
                var streamInfo = Application.GetResourceStream(new Uri(assemblyName + ";component/" + relativeUri, UriKind.Relative))
                    ?? Application.GetResourceStream(new Uri(relativeUri, UriKind.Relative));
                return streamInfo?.Stream;
            }
            catch
            {
                return null;
            }
        }

        public BitmapImage GetBitmap(string relativeUri, string assemblyName)
        {
            Stream imageStream = GetStream(relativeUri, assemblyName);
            if (imageStream == null)
                return null;

            using (imageStream)
            {
                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad decodes the whole image during EndInit, so disposing the stream
                // afterwards is allowed. Freeze makes the bitmap read-only and usable across
                // threads.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = imageStream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }

        public BitmapImage GetBitmap(string relativeUri)
        {
            return GetBitmap(relativeUri, ExtensionMethods.GetExecutingAssemblyName());
        }
    }
}
