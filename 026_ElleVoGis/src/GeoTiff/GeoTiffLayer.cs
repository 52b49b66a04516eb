/*
 * Loads a georeferenced raster on demand and keeps the result for the current configuration.
 * CreateImageInfo decodes the first frame of the file and can make one palette color transparent.
 * It then finds the pixel-to-world placement from a world file beside the image or, failing that,
 * from GeoTIFF transformation tags or tie-point and scale tags. The result is cached in a Lazy
 * that UpdateConfig replaces when the configuration really changes, after which ImageChanged tells
 * listeners to read ImageInfo again. Any failure while loading yields a null ImageInfo instead of
 * an exception.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class GeoTiffLayer
    {
        /// <summary>
        /// Replaced rather than reset on every applied config change, so the file is only read when
        /// ImageInfo is first read after that change.
        /// </summary>
        private Lazy<RasterImageInfo> lazyImageInfo;

        public GeoTiffLayer(GeoTiffLayerConfig config)
        {
            Config = config;
            lazyImageInfo = new Lazy<RasterImageInfo>(CreateImageInfo);
        }

        public GeoTiffLayerConfig Config
        {
            get; private set;
        }

        /// <summary>
        /// Null when loading failed; that null stays cached until the next config change, because
        /// CreateImageInfo never throws.
        /// </summary>
        public RasterImageInfo ImageInfo => lazyImageInfo.Value;

        /// <summary>
        /// Raised synchronously on whichever thread calls NotifyImageChanged or UpdateConfig.
        /// </summary>
        public event EventHandler<EventArgs> ImageChanged;

        public void NotifyImageChanged()
        {
            ImageChanged?.Invoke(this, EventArgs.Empty);
        }

        public void UpdateConfig(GeoTiffLayerConfig config)
        {
            // Calls the GeoTiffLayerConfig overload of Equals; an equal config keeps the cached
            // image and raises no event.
            if (Config.Equals(config))
            {
                return;
            }

            Config = config;
            ApplyConfig();
        }

        private void ApplyConfig()
        {
            // The new Lazy must be in place before the event fires, so handlers that read
            // ImageInfo load the new file instead of getting the old image.
            lazyImageInfo = new Lazy<RasterImageInfo>(CreateImageInfo);
            NotifyImageChanged();
        }

        private static BitmapDecoder GetFileBitmapDecoder(FileStream imageStreamSource)
        {
            // The extension is matched case-insensitively and the list mirrors
            // GeoTiffLayerConfig.SupportedFileExtensions. OnLoad caches the whole image at load
            // time, which lets the caller close the stream straight after.
            switch (Path.GetExtension(imageStreamSource.Name).ToLowerInvariant())
            {
                case ".tif":
                case ".tiff":
                    return new TiffBitmapDecoder(imageStreamSource, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                case ".jpg":
                    return new JpegBitmapDecoder(imageStreamSource, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                case ".png":
                    return new PngBitmapDecoder(imageStreamSource, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                case ".gif":
                    return new GifBitmapDecoder(imageStreamSource, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            };

            // Any other extension, such as .jpeg, ends as a null ImageInfo because CreateImageInfo
            // catches this exception.
            throw new ArgumentOutOfRangeException();
        }

        private static string GetWorldFileName(string fileName)
        {
            // Only the extension changes, so the world file must sit next to the image with the
            // same base name; for example, area.TIF becomes area.tfw.
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".tif":
                case ".tiff":
                    return Path.ChangeExtension(fileName, ".tfw");
                case ".jpg":
                    return Path.ChangeExtension(fileName, ".jgw");
                case ".png":
                    return Path.ChangeExtension(fileName, ".pgw");
                case ".gif":
                    return Path.ChangeExtension(fileName, ".gfw");
            };

            throw new ArgumentOutOfRangeException();
        }

        private RasterImageInfo CreateImageInfo()
        {
            try
            {
                BitmapSource imageSource = null;
                using (var fileStream = new FileStream(Config.FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // Only the first frame is used. Freezing makes it read-only and usable from
                    // threads other than the one that loaded it.
                    imageSource = GetFileBitmapDecoder(fileStream).Frames[0];
                    imageSource.Freeze();

                    // Apply the transparency mask color
                    if (imageSource.Palette != null && Config.TransparencyMask != Colors.Transparent)
                    {
                        var newColors = new System.Collections.Generic.List<Color>(imageSource.Palette.Colors);
                        // Every palette entry that exactly equals the mask becomes transparent;
                        // pixel indices stay the same, so they still point at the edited entries.
                        for (int i = 0; i < newColors.Count; i++)
                        {
                            if (newColors[i] == Config.TransparencyMask)
                            {
                                newColors[i] = Colors.Transparent;
                            }
                        }

                        // Bytes per row, rounded up to a whole byte; for example, 100 pixels at 4
                        // bits per pixel gives (400 + 7) / 8 = 50.
                        var stride = (imageSource.PixelWidth * imageSource.Format.BitsPerPixel + 7) / 8;
                        var pixels = new byte[imageSource.PixelHeight * stride];
                        imageSource.CopyPixels(pixels, stride, 0);

                        // Same size, DPI, format and pixel indices as the source, with only the
                        // palette replaced.
                        var transformedBitmapSource = BitmapSource.Create(
                            imageSource.PixelWidth,
                            imageSource.PixelHeight,
                            imageSource.DpiX,
                            imageSource.DpiY,
                            imageSource.Format,
                            new BitmapPalette(newColors),
                            pixels,
                            stride);

                        if (transformedBitmapSource.CanFreeze)
                        {
                            transformedBitmapSource.Freeze();
                        }

                        imageSource = transformedBitmapSource;
                    }
                }

                var rasterImageInfo = new RasterImageInfo
                {
                    ImageSource = imageSource,
                    ImageSize = new Size(imageSource.PixelWidth, imageSource.PixelHeight)
                };

                IImageTransformation imageTransformation = null;
                // A world file next to the image takes precedence, and the TIFF tags are only read
                // when there is none.
                var worldFileName = GetWorldFileName(Config.FileName);
                if (File.Exists(worldFileName))
                {
                    imageTransformation = WorldFile.CreateFromFile(worldFileName);
                }

                if (imageTransformation == null)
                {
                    // ModelTransformationTag wins over the tie-point and pixel-scale pair, which
                    // is only used when both of those tags are present.
                    using (Tiff tifImage = Tiff.Open(Config.FileName, "r"))
                    {
                        var modelTransformationTag = ModelTransformationTag.Create(tifImage);
                        if (modelTransformationTag != null)
                        {
                            imageTransformation = ModelTransformationTagTransformation.Create(modelTransformationTag);
                        }
                        else
                        {
                            var modelTiePointTag = ModelTiePointTag.Create(tifImage);
                            var pixelScaleTag = ModelPixelScaleTag.Create(tifImage);
                            if (modelTiePointTag != null && pixelScaleTag != null)
                            {
                                imageTransformation = ModelTiePointsAndScaleTagTransformation.Create(modelTiePointTag, pixelScaleTag);
                            }
                        }
                    }
                }

                if (imageTransformation == null)
                {
                    throw new ArgumentException("Raster image requires either a World file of GeoTiff ModelTransformationTag or ");
                }

                // The view receives the y-flipped matrix, while the envelope below is built from
                // the unflipped one.
                rasterImageInfo.TransformationMatrix = imageTransformation.AffineTransformationMatrix.ToViewAffineTransformationMatrix();
                rasterImageInfo.ImageOrigin = imageTransformation.Origin;

                // Example: a 100 x 50 image with matrix (2, 0, 0, -2) covers x 0..200 and y
                // -100..0; after offsetting by origin (1000, 5000) it covers x 1000..1200 and y
                // 4900..5000.
                var imageRect = new Rect(rasterImageInfo.ImageSize);
                imageRect.Transform(imageTransformation.AffineTransformationMatrix);
                imageRect.Offset(rasterImageInfo.ImageOrigin.X, rasterImageInfo.ImageOrigin.Y);
                // In WPF, Rect.Top is the smaller y, so the envelope receives x and y each as a
                // pair of bounds.
                rasterImageInfo.WorldEnvelope = new NetTopologySuite.Geometries.Envelope(imageRect.Left, imageRect.Right, imageRect.Top, imageRect.Bottom);

                return rasterImageInfo;
            }
            catch
            {
                return null;
            }
        }
    }
}
