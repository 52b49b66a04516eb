/*
 * Turns a report Image item into a worksheet image shape. BeginRender resolves a source bitmap
 * from an embedded image, a URL or path, raw bytes, or a blank background, then redraws it onto a
 * bitmap of the item's pixel size according to its sizing mode. The shape is sized to the current
 * cell or merged region, given the item's fill and outline, and queued in the document's
 * ShapesToAdd with its z-index. Images loaded from local files or http(s) URLs are cached in
 * LoadedImages by path before resizing.
 */
using System;
using System.IO;
using System.Linq;
using Infragistics.Reports.Instance;
using Infragistics.Reports.Engine;
using Infragistics.Reports.Logging;
using Infragistics.Documents.Excel;
using winDrawing = System.Drawing;
using mediaMedia = System.Windows.Media;

namespace Infragistics.Reports.Excel
{
    [ItemRendererAttribute(Platform = new string[] { ExcelDocument.Excel2003, ExcelDocument.Excel2007 }, ReportItemType = typeof(Infragistics.Reports.Instance.Image))]
    internal class ExcelImageRenderer : IReportItemRenderer
    {
        // Returns RenderFailed when the document or element is of the wrong type or no image could
        // be built; on success it still returns DoNotRender, since the shape is only queued here.
        public RenderResult BeginRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            ExcelDocument excelDocument = document as ExcelDocument;
            Infragistics.Reports.Instance.Image modelImage = element as Infragistics.Reports.Instance.Image;

            if (excelDocument == null || modelImage == null)
            {
                return RenderResult.RenderFailed;
            }

            WorksheetImage worksheetImage = GetWorksheetImage(excelDocument, modelImage);
            if (worksheetImage == null)
            {
                return RenderResult.RenderFailed;
            }
            
            // Outside a table the layout manager first moves its current cell to the item's
            // position; inside a table the current cell is used as it stands.
            if (!excelDocument.InTable)
            {
                excelDocument.LayoutManager.AdjustCellPosition(modelImage);
            }

            // When the current cell belongs to a merged region the image covers the whole region,
            // and the region is then unmerged; otherwise it covers the single cell.
            if (excelDocument.LayoutManager.CurrentCell.AssociatedMergedCellsRegion != null)
            {
                worksheetImage.SetBoundsInTwips(excelDocument.ActiveWorksheet, excelDocument.LayoutManager.CurrentCell.AssociatedMergedCellsRegion.GetBoundsInTwips());
                excelDocument.LayoutManager.UnmergeRegion();
            }
            else
            {
                worksheetImage.SetBoundsInTwips(excelDocument.ActiveWorksheet, excelDocument.LayoutManager.CurrentCell.GetBoundsInTwips());
            }
            worksheetImage.Fill = ExcelDocument.GetShapeFill(modelImage.Background);
            
            worksheetImage.Outline = ExcelDocument.GetShapeOutline(modelImage.BorderThickness, modelImage.BorderColor);
            // Keeps the shape at its twip bounds even if cell sizes change later.
            worksheetImage.PositioningMode = ShapePositioningMode.DontMoveOrSizeWithCells;

            // Queued with the item's z-index and no action; the shape itself is the key.
            excelDocument.ShapesToAdd.Add(worksheetImage, new Tuple<int, Action>(modelImage.ZIndex, null));

            return RenderResult.DoNotRender;
        }

        // Sources are tried in order and each later one overwrites the result: embedded image
        // (only when no bytes are set), then URL, then bytes. For example an item with both a URL
        // and bytes ends up with the bytes image. If a later source fails it leaves null, and the
        // blank background image is then built.
        private static WorksheetImage GetWorksheetImage(ExcelDocument excelDocument, Infragistics.Reports.Instance.Image image)
        {
            WorksheetImage excelImage = null;
            // first try to find the image among embedded images
            if (!string.IsNullOrEmpty(image.ImageName) && image.ImageBytes == null)
            {
                // Names are compared with ordinal, case-sensitive Equals, and the first match
                // wins.
                EmbeddedImage embeddedImage = excelDocument.EmbeddedImages.Where(i => i.Name.Equals(image.ImageName)).FirstOrDefault();
                if (embeddedImage != null)
                {
                    excelImage = GetImage(excelDocument, string.Empty, embeddedImage.ImageData, image);
                }
            }

            if (!string.IsNullOrEmpty(image.ImageUrl))
            {
                excelImage = GetImage(excelDocument, image.ImageUrl, null, image);
            }

            if (image.ImageBytes != null)
            {
                excelImage = GetImage(excelDocument, string.Empty, image.ImageBytes, image);
            }

            // default image from the package
            if (excelImage == null)
            {
                excelImage = GetImage(excelDocument, string.Empty, null, image);
            }
            return excelImage;
        }

        // Looks up the cache by path first; embedded, byte and blank images use an empty path,
        // which is never stored, so they are decoded again on each call. Any sizing mode other
        // than the three handled returns null.
        private static WorksheetImage GetImage(ExcelDocument excelDocument, string path, byte[] imageBuffer, Infragistics.Reports.Instance.Image modelImage)
        {
            winDrawing.Image image;
            if (!excelDocument.LoadedImages.TryGetValue(path, out image))
            {
                image = DownloadImage(excelDocument, path, imageBuffer, modelImage);
            }

            if (image != null)
            {
                switch (modelImage.Sizing)
                {
                    case ImageSizing.ClipToBounds:
                        image = DrawClipImage(image, modelImage);
                        break;
                    case ImageSizing.Stretch:
                        image = DrawFitImage(image, modelImage);
                        break;
                    case ImageSizing.ScaleToFit:
                        image = DrawFitProportionalImage(image, modelImage);
                        break;
                    default:
                        return null;
                }
                return new WorksheetImage(image);
            }
            return null;
        }

        // Classifies the path as http(s) URL, pack resource or existing local file; File.Exists is
        // false for an empty path. Bytes are used only when the path matches none of these, and a
        // blank bitmap filled with the background is drawn when there are no bytes either. Any
        // exception is logged as a warning and yields null.
        private static winDrawing.Image DownloadImage(ExcelDocument excelDocument, string path, byte[] imageBuffer, Infragistics.Reports.Instance.Image modelImage)
        {
            winDrawing.Image image;
            bool isUrl = (!string.IsNullOrWhiteSpace(path)) && (path.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || path.StartsWith("https://", StringComparison.OrdinalIgnoreCase));
            bool isWpfResource = !string.IsNullOrWhiteSpace(path) && path.StartsWith("pack://", StringComparison.OrdinalIgnoreCase);
            bool isLocalFile = System.IO.File.Exists(path);
            var log = LogManager.GetLogger(new string[] { "Engine", "Export" });
            try
            {
                if (isLocalFile || isUrl || isWpfResource)
                {
                    log.InfoFormatted("Attempting to load image from path: {0}, isUrl = {1}", path, isUrl);
                    image = isUrl ? GetImageFromUri(path) : isWpfResource ? GetImageFromResource(path) : GetImageFromPath(path);
                }
                else if (imageBuffer != null)
                {
                    log.InfoFormatted("Attempting to load image from stream");
                    // The decoded image is copied into a new Bitmap so it no longer depends on the
                    // memory stream that is disposed here.
                    using (var memoryStream = new System.IO.MemoryStream(imageBuffer))
                    {
                        using (var source = winDrawing.Image.FromStream(memoryStream))
                        {
                            image = new winDrawing.Bitmap(source);
                        }
                    }
                }
                else
                {
                    log.InfoFormatted("Attempting to load empty image");
                    // Pixel sizes are truncated, for example 99.7 becomes 99; a zero size makes
                    // the Bitmap constructor throw, which the catch below turns into null.
                    image = new winDrawing.Bitmap((int)modelImage.WidthInPx, (int)modelImage.HeightInPx);
                    using (var graphics = winDrawing.Graphics.FromImage(image))
                    {
                        DrawImageBackground(modelImage, graphics);
                    }
                }

                // Only local files and URLs are cached; pack resources are loaded again every
                // time.
                if (isLocalFile || isUrl)
                {
                    excelDocument.LoadedImages[path] = image;
                }
            }
            catch (Exception ex)
            {
                log.Warn("Image load failure", ex);
                image = null;
            }
            return image;
        }

        // Reads the file into a buffer and decodes from a memory copy, then copies into a Bitmap
        // so nothing stays bound to either stream; only out-of-memory and file-not-found errors
        // are turned into null here, and others reach DownloadImage's handler.
        private static winDrawing.Image GetImageFromPath(string path)
        {
            try
            {
                using (System.IO.FileStream fileStream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    byte[] buffer = new byte[fileStream.Length];
                    fileStream.Read(buffer, 0, (int)fileStream.Length);
                    using (MemoryStream stream = new MemoryStream(buffer))
                    {
                        using (var source = winDrawing.Image.FromStream(stream))
                        {
                            return new winDrawing.Bitmap(source);
                        }
                    }
                }
            }
            catch (OutOfMemoryException)
            {
                return null;
            }
            catch (System.IO.FileNotFoundException)
            {
                return null;
            }
        }

        // Downloads the whole response into memory with WebClient; any exception, such as a
        // network error or undecodable data, gives null.
        private static winDrawing.Image GetImageFromUri(string path)
        {
            try
            {
                using (System.Net.WebClient wc = new System.Net.WebClient())
                {
                    byte[] bytes = wc.DownloadData(path);
                    winDrawing.Image image;
                    using (MemoryStream stream = new MemoryStream(bytes))
                    {
                        image = winDrawing.Image.FromStream(stream);
                        // The image is copied into a new Bitmap, so it no longer relies on the
                        // MemoryStream once that is disposed.
                        winDrawing.Image retVal = new winDrawing.Bitmap(image);
                        return retVal;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        // Resolves a pack URI through WPF's Application.GetResourceStream and decodes from the
        // resource stream directly; any exception gives null.
        private static winDrawing.Image GetImageFromResource(string path)
        {
            try
            {
                System.Windows.Resources.StreamResourceInfo resource = System.Windows.Application.GetResourceStream(new Uri(path, System.UriKind.RelativeOrAbsolute));
                return winDrawing.Image.FromStream(resource.Stream);
            }
            catch (Exception)
            {
                return null;
            }
        }

        // Draws the image at its own size, centered on each axis where it is smaller than the item
        // and at 0 where larger, clipping the overflow; for example a 60x80 image in a 100x50 item
        // lands at (20, 0) and its bottom 30 pixels are cut off.
        private static winDrawing.Image DrawClipImage(winDrawing.Image image, Infragistics.Reports.Instance.Image modelImage)
        {
            var draw = new winDrawing.Bitmap((int)(modelImage.WidthInPx), (int)(modelImage.HeightInPx));
            winDrawing.Graphics drawGraphics = winDrawing.Graphics.FromImage(draw);
            DrawImageBackground(modelImage, drawGraphics);

            float widthForResizing = GetAvailableWidth(modelImage);
            float heightForResizing = GetAvailableHeight(modelImage);
            float xCoordinate = image.Width < widthForResizing ? (widthForResizing - image.Width) / 2f : 0;
            float yCoordinate = image.Height < heightForResizing ? (heightForResizing - image.Height) / 2f : 0;
            drawGraphics.DrawImageUnscaledAndClipped(image, new winDrawing.Rectangle((int)xCoordinate, (int)yCoordinate, image.Width, image.Height));
            return draw;
        }

        // Stretches the image to exactly the item's pixel width and height, ignoring its aspect
        // ratio.
        private static winDrawing.Image DrawFitImage(winDrawing.Image image, Infragistics.Reports.Instance.Image modelImage)
        {
            var draw = new winDrawing.Bitmap((int)(modelImage.WidthInPx), (int)(modelImage.HeightInPx));
            winDrawing.Graphics drawGraphics = winDrawing.Graphics.FromImage(draw);
            DrawImageBackground(modelImage, drawGraphics);

            drawGraphics.DrawImage(image, 0, 0, (int)modelImage.WidthInPx, (int)modelImage.HeightInPx);
            return draw;
        }

        // Scales the image to fit while keeping its aspect ratio and centers it on the other axis.
        // For example a 50x50 image (ratio 1) in a 200x100 item (ratio 2) takes the first branch:
        // height 100, width 50 * 100 / 50 = 100, drawn at x = (200 - 100) / 2 = 50.
        private static winDrawing.Image DrawFitProportionalImage(winDrawing.Image image, Infragistics.Reports.Instance.Image modelImage)
        {
            var draw = new winDrawing.Bitmap((int)(modelImage.WidthInPx), (int)(modelImage.HeightInPx));
            winDrawing.Graphics drawGraphics = winDrawing.Graphics.FromImage(draw);
            DrawImageBackground(modelImage, drawGraphics);

            float widthForResizing = GetAvailableWidth(modelImage);
            float heightForResizing = GetAvailableHeight(modelImage);
            float imageWidth = image.Width;
            float imageHeight = image.Height;
            float imageAspectRatio = imageWidth / imageHeight;
            float availableSpaceAspectRatio = widthForResizing / heightForResizing;
            if (imageAspectRatio < availableSpaceAspectRatio)
            {
                var height = heightForResizing;
                var scaleImageWidth = imageWidth * heightForResizing / imageHeight;
                drawGraphics.DrawImage(image, (widthForResizing - scaleImageWidth) / 2, 0, scaleImageWidth, height);
            }
            else
            {
                var width = widthForResizing;
                var scaleImageHeight = imageHeight * widthForResizing / imageWidth;
                drawGraphics.DrawImage(image, 0, (heightForResizing - scaleImageHeight) / 2, width, scaleImageHeight);
            }
            return draw;
        }

        // Fills the whole bitmap with the item's background color first, so transparent pixels and
        // the margins left by clip or fit modes show that color.
        private static void DrawImageBackground(Infragistics.Reports.Instance.Image modelImage, winDrawing.Graphics graphics)
        {
            using (var browser = new winDrawing.SolidBrush(ExcelDocument.GetWinColor(modelImage.Background)))
            {
                graphics.FillRectangle(browser, 0, 0, (int)modelImage.WidthInPx, (int)modelImage.HeightInPx);
            }
        }

        // The available area is the item's full pixel size; nothing is subtracted for borders or
        // padding.
        private static float GetAvailableWidth(Infragistics.Reports.Instance.Image image)
        {
            return (float)image.WidthInPx;
        }

        private static float GetAvailableHeight(Infragistics.Reports.Instance.Image image)
        {
            return (float)image.HeightInPx;
        }

        // All work happens in BeginRender; nothing is left to do here.
        public RenderResult EndRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            return RenderResult.DoNotRender;
        }
    }
}
