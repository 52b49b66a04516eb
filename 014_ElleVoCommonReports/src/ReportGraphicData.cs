using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace ElleVo.Common.Reports
{
    /// <summary>
    /// Class to store software generated image data with a title.
    /// </summary>
    public class ReportGraphicData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportGraphicData"/> class.
        /// </summary>
        public ReportGraphicData()
        {
        }

        /// <summary>
        /// Gets or sets the image data.
        /// </summary>
        /// <value>The data.</value>
        public byte[] Data { get; set; }
        /// <summary>
        /// Gets or sets the title of the image data.
        /// </summary>
        /// <value>The title.</value>
        public string Title { get; set; }

        /// <summary>
        /// Creates the image data using the specified UIElement.
        /// </summary>
        /// <param name="uie">The UIElement to take as the source for the image.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        public async void CreateData(UIElement uie, double width, double height)
        {
            // The method is async void, so callers cannot await it; Data stays unset until
            // rendering finishes, and stays unset if any step throws, since exceptions are
            // swallowed.
            try
            {
                Grid grid = new Grid { Width = width, Height = height };
                // Adding the element to a new Grid fails if it already has a visual parent, which
                // lands in the catch and leaves Data unset.
                grid.Children.Add(uie);

                grid.Measure(new Size(grid.Width, grid.Height));
                grid.Arrange(new Rect(new Size(grid.Width, grid.Height)));
                // Yielding at Background priority lets pending layout and render work run before
                // the snapshot is taken.
                await grid.Dispatcher.InvokeAsync(() => { }, DispatcherPriority.Background);

                // Width and height are truncated to int pixels at 96 DPI, so 300.7 becomes 300; a
                // size below 1 makes the bitmap constructor throw.
                RenderTargetBitmap rtb = new RenderTargetBitmap((int)grid.Width, (int)grid.Height, 96, 96, PixelFormats.Pbgra32);
                rtb.Render(grid);

                PngBitmapEncoder pngImage = new PngBitmapEncoder();
                pngImage.Frames.Add(BitmapFrame.Create(rtb));
                MemoryStream memoryStream = new MemoryStream();
                pngImage.Save(memoryStream);
                this.Data = memoryStream.ToArray();
            }
            catch
            {
                // eat the exception
            }
        }
    }
}
