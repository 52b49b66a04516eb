/*
 * Renders a chart report item into a PDF or XPS document as an embedded bitmap. BeginRender checks
 * its inputs and asks the document's bitmap rendering service to draw the chart. It encodes the
 * result to bytes, loads them as an image with Flate compression, and places that image in a
 * placeholder sized to the chart's point dimensions. AddImage then centres the image inside that
 * placeholder. EndRender does no work.
 */
using System.IO;
using System.Windows.Media;
using Infragistics.Documents.Reports.Graphics;
using Infragistics.Documents.Reports.Report;
using Infragistics.Reports.Controls;
using Infragistics.Reports.Engine;
using Infragistics.Reports.Instance;
using System.Windows.Media.Imaging;
using Image = Infragistics.Documents.Reports.Graphics.Image;

namespace Infragistics.Reports.Pdf
{
    /// <summary>
    /// Chart Renderer class for PDF Platform.
    /// </summary>
    [ItemRenderer(ReportItemType = typeof(Chart), Platform = new[] { "PDF", "XPS" })]
    internal sealed class PdfChartRenderer : IReportItemRenderer
    {
        public RenderResult BeginRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            PdfDocument pdfDocument = document as PdfDocument;
            Chart chart = element as Chart;

            // If the document or the element is of the wrong type, the method returns RenderFailed
            // and does not throw.
            if (pdfDocument == null || chart == null)
            {
                return RenderResult.RenderFailed;
            }

            // A zero width or height would give an empty bitmap and placeholder, so rendering
            // fails early.
            if (chart.WidthInPt == 0 || chart.HeightInPt== 0)
            {
                return RenderResult.RenderFailed;
            }

            IBitmapRenderingService renderingService = pdfDocument.BitmapRenderingService;

            // Get as bitmap source            
            BitmapSource bitmapSource = renderingService.Render(chart);

            // The encoder is chosen by whether the service must run on the UI thread.
            byte[] tiffBytes = renderingService.RequiresUiThread ? EncodingHelper.Encode(bitmapSource) : EncodingHelper.EncodeNoUiThread(bitmapSource);

            Image image;

            using (MemoryStream ms = new MemoryStream(tiffBytes))
            {
                // No need to resize. Scaling done by Pdf Document renderer;
                System.Drawing.Image nativeImage = System.Drawing.Image.FromStream(ms);
                image = new Image(nativeImage, true);
				image.Preferences.Compressor = new Infragistics.Documents.Reports.Graphics.FlateCompressor();
			}

            // The placeholder takes the chart's background and its exact point size, independent
            // of the bitmap's pixel size.
            ISite target = PdfDocument.AddImagePlaceholder(pdfDocument, chart);
            target.Background = PdfDocument.GetBackground(chart.Background.Value);
            target.Width = new FixedWidth((float)chart.WidthInPt);
            target.Height = new FixedHeight((float)chart.HeightInPt);

            AddImage(chart, target, image);

            return new RenderResult(target);
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        public RenderResult EndRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            return RenderResult.DoNotRender;
        }

        /// <summary>
        /// Adds image to the target site, centred within the chart placeholder.
        /// </summary>
        /// <param name="chart">Source chart</param>
        /// <param name="targetSite"></param>
        /// <param name="pdfImage">image object</param>
        /// <returns/>
        internal static IImage AddImage(Chart chart, ISite targetSite, Image pdfImage)
        {
            float placeholderWidth = (float)chart.WidthInPt;
            float placeholderHeight = (float)chart.HeightInPt;

            float imageWidth = (float)Measure.ConvertTo(pdfImage.Width, Unit.Point, Unit.Inch);
            float imageHeight = (float)Measure.ConvertTo(pdfImage.Height, Unit.Point, Unit.Inch);

            // When the image is smaller than the placeholder it is centred: a placeholder 300 wide
            // and an image 200 wide give x = 50. When the image is as wide or wider, x is 0.
            float x = imageWidth < placeholderWidth ? ((placeholderWidth - imageWidth) / 2) : 0;
            float y = imageHeight < placeholderHeight ? ((placeholderHeight - imageHeight) / 2) : 0;

            IImage image = targetSite.AddImage(pdfImage, x, y);


            // Once the image is placed, its size is set to automatic instead of being fixed here.
            image.Height = AutoHeight.Instance;
            image.Width = AutoWidth.Instance;

            return image;
        }
    }
}
