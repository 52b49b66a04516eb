/*
 * Pairs an image brush with the rectangle it should cover.
 */
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Common.Interfaces
{
    public class ImageOverlay
    {
        public Rect Rect { get; set; }

        public ImageBrush ImageBrush { get; set; }
    }
}
