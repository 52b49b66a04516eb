/*
 * Renders a report Image element into a PDF document as a bordered, padded container that holds an
 * inner site and, when a picture can be obtained, the picture itself. BeginRender resolves the
 * picture from an embedded image name, a URL or path, or raw bytes. Decoded named and URL images
 * are cached in the document's LoadedImages, keyed by name or path. It then sizes the container
 * and the inner site. AddImage places the picture by Sizing mode, using DrawFitProportionalImage
 * for Fit and the GetAvailable helpers for the space inside padding and borders.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Net;
using System.Windows;
using ComposablePartExportAttribute = System.ComponentModel.Composition.ExportAttribute;

using Variant = System.Xml.XPath.XPathResultType;
using System.Xml.XPath;
using System.Xml;
using Infragistics.Reports.Instance;


using Infragistics.Documents.Reports.Graphics;
using Infragistics.Documents.Reports.Report;
using Infragistics.Reports.Engine;
using System.Linq;
using System.Drawing;
using Image = Infragistics.Reports.Instance.Image;

namespace Infragistics.Reports.Pdf
{
	[ItemRenderer(ReportItemType = typeof(Image), Platform=new string[]{"PDF", "XPS"})]
	internal sealed class PdfImageRenderer : IReportItemRenderer
	{
		#region Methods

		#region Public Methods

		// Returns RenderFailed when an argument has the wrong type or the element has zero width
		// or height. Otherwise it returns the container even when no picture was found, so the
		// reserved space and borders still appear.
		public RenderResult BeginRender( IRenderableElementRenderer document, IRenderableElement element )
		{
			PdfDocument pdfDocument  = document as PdfDocument;
			Image image = element as Image;
			if ( pdfDocument == null || image == null)
			{
				return RenderResult.RenderFailed;
			}

			if ( image.WidthInPt == 0 || image.HeightInPt == 0 )
			{
				return RenderResult.RenderFailed;
			}

			Infragistics.Documents.Reports.Graphics.Image pdfImage = null;
			// The embedded-name path runs only when no raw bytes are given. Sources are tried as
			// name, then URL, then bytes, and each later one that is present overwrites pdfImage,
			// so bytes win over a URL and a URL over a name.
			if ( !string.IsNullOrEmpty( image.ImageName ) && image.ImageBytes == null )
			{
				var embeddedImage = pdfDocument.EmbeddedImages.Where(i => i.Name.Equals(image.ImageName)).FirstOrDefault();
				// A name is decoded only the first time it is seen, and later elements with the
				// same name reuse the cached instance. If the name matches no embedded image and
				// is not cached, TryGetValue leaves pdfImage null.
				if ( embeddedImage != null && !pdfDocument.LoadedImages.ContainsKey( image.ImageName ) )
				{						
					using (MemoryStream memStream = new MemoryStream(embeddedImage.ImageData))
					{
						var sysImage = System.Drawing.Image.FromStream(memStream);
						var sysImageContainsAlpha = System.Drawing.Image.IsAlphaPixelFormat(sysImage.PixelFormat);

						pdfImage = new Infragistics.Documents.Reports.Graphics.Image(sysImage, sysImageContainsAlpha);

						// A decoded image with zero width and height is dropped, so it is neither
						// cached nor drawn.
						if ( pdfImage.Width == 0 && pdfImage.Height == 0 )
						{ 
							pdfImage = null;
						}

						if ( pdfImage != null )
						{
							pdfImage.Preferences.Compressor = new FlateCompressor();
							pdfDocument.LoadedImages.Add( image.ImageName, pdfImage );
						}
					}
				}
				else
				{
					pdfDocument.LoadedImages.TryGetValue( image.ImageName, out pdfImage );
				}
			}
			
			if ( !string.IsNullOrEmpty( image.ImageUrl ) )
			{
				pdfImage = GetPdfImage( pdfDocument, image.ImageUrl );
			}

			if ( image.ImageBytes != null )
			{

				// Raw bytes are decoded on every call and are never cached, unlike named and URL
				// images.
				using (MemoryStream ms = new MemoryStream(image.ImageBytes))
				{
					pdfImage = new Infragistics.Documents.Reports.Graphics.Image(ms);
					pdfImage.Preferences.Compressor = new FlateCompressor();
				} 

			}

			ISite imageContainer = PdfDocument.AddImagePlaceholder( pdfDocument, image ); 
			ISite imageSite = imageContainer.AddSite( 0, 0 );
			imageSite.Background = PdfDocument.GetBackground( image.Background.Value );
			// The inner site is the element size less padding and borders, and the container is
			// the size less padding only, with the borders drawn on it. For width 100, padding 5
			// and border 2 per side, the container is 90 and the site 86. Math.Max stops either
			// from going negative.
			imageSite.Width = new FixedWidth( (float) Math.Max( 0, image.WidthInPt - image.Padding.Left.InPoints - image.Padding.Right.InPoints - image.BorderThickness.Right.InPoints - image.BorderThickness.Left.InPoints ) );
			imageSite.Height = new FixedHeight( (float) Math.Max( 0, image.HeightInPt - image.Padding.Top.InPoints - image.Padding.Bottom.InPoints - image.BorderThickness.Top.InPoints - image.BorderThickness.Bottom.InPoints ) );

			imageContainer.Width = new FixedWidth( (float) Math.Max(0, image.WidthInPt - image.Padding.Left.InPoints - image.Padding.Right.InPoints) );
			imageContainer.Height = new FixedHeight( (float) Math.Max( 0, image.HeightInPt - image.Padding.Top.InPoints - image.Padding.Bottom.InPoints ) );
			imageContainer.Borders.Left = PdfDocument.GetDoubledBorder( image.BorderThickness.Left, image.BorderColor ) ?? imageContainer.Borders.Left;  
			imageContainer.Borders.Top = PdfDocument.GetDoubledBorder( image.BorderThickness.Top, image.BorderColor ) ?? imageContainer.Borders.Top;  
			imageContainer.Borders.Right = PdfDocument.GetDoubledBorder( image.BorderThickness.Right, image.BorderColor ) ?? imageContainer.Borders.Right;  
			imageContainer.Borders.Bottom = PdfDocument.GetDoubledBorder( image.BorderThickness.Bottom, image.BorderColor ) ?? imageContainer.Borders.Bottom;  

			PdfDocument.SetPadding( imageContainer.Paddings, image.Padding );

			// With no picture the empty container is still returned, keeping its size, background
			// and borders.
			if ( pdfImage == null )
			{				
				return new RenderResult( imageContainer );
			}

			AddImage( image, imageSite, pdfImage );

			return new RenderResult( imageContainer );
		}

		public RenderResult EndRender( IRenderableElementRenderer document, IRenderableElement element )
		{
			return RenderResult.DoNotRender;
		}

		#endregion // Public Methods

		#region Internal Methods

		internal const string PngFileExtension = "png";

		// Returns null without adding anything when the picture has a zero dimension or Sizing is
		// none of the three handled modes.
		internal static IImage AddImage( Image image, ISite targetSite, Infragistics.Documents.Reports.Graphics.Image pdfImage )
		{
			if ( pdfImage.Width == 0 || pdfImage.Height == 0 )
			{
				return null;
			}

			IImage doc;
			switch ( image.Sizing )
			{
				case ImageSizing.AutoSize:
				{
					float availableWidth = GetAvailableWidth( image );
					float availableHeight = GetAvailableHeight( image );

					float imageWidth = (float) Measure.ConvertTo( pdfImage.Width, Unit.Pixel, Unit.Point );
					float imageHeight = (float) Measure.ConvertTo( pdfImage.Height, Unit.Pixel, Unit.Point );

					// AutoSize keeps the natural size, converted from pixels to points, and
					// centres the picture on each axis where it is smaller than the space. Where
					// it is larger it starts at 0 and overflows. For 86 points available and a
					// 60-point picture, imageX is 13.
					float imageX = imageWidth < availableWidth ? ( availableWidth - imageWidth ) / 2 : 0;
					float imageY = imageHeight < availableHeight ? ( availableHeight - imageHeight ) / 2 : 0;

					doc = targetSite.AddImage( pdfImage, imageX, imageY );

					doc.Height = AutoHeight.Instance;
					doc.Width = AutoWidth.Instance;

					break;
				}
				case ImageSizing.Stretch:
				{
					doc = targetSite.AddImage( pdfImage, 0, 0 );

					// Stretch fills the element size less borders on both axes and ignores the
					// aspect ratio; padding is not subtracted here.
					doc.Width = new FixedWidth( (float) ( image.WidthInPt - image.BorderThickness.Left.InPoints - image.BorderThickness.Right.InPoints ) );
					doc.Height = new FixedHeight( (float) ( image.HeightInPt - image.BorderThickness.Top.InPoints - image.BorderThickness.Bottom.InPoints ) );
					doc.KeepRatio = false;
					break;
				}
				case ImageSizing.Fit:
				{
					doc = DrawFitProportionalImage( image, targetSite, pdfImage );

					doc.KeepRatio = true;
					break;
				}
				default:
				{
					return null;
				}
			}

			return doc;
		}

		#endregion //Internal Methods 

		#region Private Methods

		private static Infragistics.Documents.Reports.Graphics.Image GetPdfImage( PdfDocument pdfDocument, string path )
		{
			Infragistics.Documents.Reports.Graphics.Image image;
			// Any cached entry for the path is returned without retrying, including a null stored
			// after a failed load.
			if ( pdfDocument.LoadedImages.TryGetValue( path, out image ) )
			{
				return image;
			}

			// Only an http, https or pack prefix (case-insensitive) or an existing file leads to a
			// load. Anything else returns null and is not cached.
			bool isWebResource = path.StartsWith( "http://", StringComparison.OrdinalIgnoreCase ) || path.StartsWith( "https://", StringComparison.OrdinalIgnoreCase );
			bool isResource = path.StartsWith( "pack://", StringComparison.OrdinalIgnoreCase );
			bool isPNG = false;

			if (isWebResource || isResource || File.Exists(path))
			{
				try
				{
					if ( isWebResource )
					{
						using ( WebClient client = new WebClient() )
						{
							byte[] bytes = client.DownloadData( path );
							string contentType = client.ResponseHeaders[HttpResponseHeader.ContentType];
							// For downloads, the PNG flag comes from the Content-Type response
							// header.
							isPNG = "image/png".Equals( contentType, StringComparison.OrdinalIgnoreCase );

							using ( MemoryStream stream = new MemoryStream( bytes ) )
							{
								var img = System.Drawing.Image.FromStream(stream);
								image = new Infragistics.Documents.Reports.Graphics.Image(img, isPNG);
							}
						}
					}
					else if ( isResource )
					{
						var resInfo = Application.GetResourceStream( new Uri(path, UriKind.RelativeOrAbsolute) );
						var img = System.Drawing.Image.FromStream( resInfo.Stream );
						// Pack resources are built with true as the second argument, but isPNG
						// stays false, so no Flate compressor is set for them.
						image = new Infragistics.Documents.Reports.Graphics.Image( img, true );
					}
					else
					{
						using ( FileStream stream = new FileStream( path, FileMode.Open, FileAccess.Read ) )
						{
							var img = System.Drawing.Image.FromStream(stream);
							// For files, the flag is set by an alpha pixel format, not by the file
							// extension.
							isPNG = System.Drawing.Image.IsAlphaPixelFormat(img.PixelFormat);
							image = new Infragistics.Documents.Reports.Graphics.Image(img, isPNG);
						}
					}
				}
				catch ( Exception ) {
					// Any failure to download, open or decode yields null, and that null is then
					// cached under the path.
					image = null;
				}

				if ( image != null )
				{
					if ( isPNG )
					{
						image.Preferences.Compressor = new FlateCompressor();
					}
				}

				pdfDocument.LoadedImages[path] = image;

				return image;
			}

			return null;
		}

		// Scales the picture until it touches the limiting side of the available space, keeping
		// its aspect ratio, and centres it on the other axis.
		private static IImage DrawFitProportionalImage( Image image, ISite targetSite, Infragistics.Documents.Reports.Graphics.Image pdfImage )
		{
			IImage retVal;
			float availableWidth = GetAvailableWidth( image );
			float availableHeight = GetAvailableHeight( image );

			float imageWidth = (float) Measure.ConvertTo( pdfImage.Width, Unit.Pixel, Unit.Point );
			float imageHeight = (float) Measure.ConvertTo( pdfImage.Height, Unit.Pixel, Unit.Point );
			float imageRatio = imageWidth / imageHeight;
			float availableRatio = availableWidth / availableHeight;

			float resultWidth;
			float resultHeight;

			// If the picture is relatively narrower than the space, height is the limit. For a 200
			// by 100 space and a 50 by 100 picture, the ratios 0.5 and 2 give height 100, width 50
			// and an x offset of 75.
			if ( imageRatio < availableRatio )
			{
				resultHeight = availableHeight;
				resultWidth = ( imageWidth * availableHeight ) / imageHeight;
				retVal = targetSite.AddImage( pdfImage, ( availableWidth - resultWidth ) / 2, 0 );
			}
			else
			{
				resultWidth = availableWidth;
				resultHeight = ( imageHeight * availableWidth ) / imageWidth;
				retVal = targetSite.AddImage( pdfImage, 0, ( availableHeight - resultHeight ) / 2 );
			}

			// Sizes are rounded up to whole points, so the result can exceed the available space
			// by less than a point.
			retVal.Width = new FixedWidth( (float) Math.Ceiling(resultWidth) );
			retVal.Height = new FixedHeight( (float) Math.Ceiling(resultHeight) );

			return retVal;
		}

		// Horizontal space inside padding and borders. Unlike the layout in BeginRender it is not
		// clamped, so it can be negative.
		private static float GetAvailableWidth( Image image )
		{
			return (float) ( image.WidthInPt - image.Padding.Left.InPoints - image.Padding.Right.InPoints - image.BorderThickness.Left.InPoints - image.BorderThickness.Right.InPoints );
		}

		private static float GetAvailableHeight( Image image )
		{
			return (float) ( image.HeightInPt - image.Padding.Top.InPoints - image.Padding.Bottom.InPoints - image.BorderThickness.Top.InPoints - image.BorderThickness.Bottom.InPoints );
		}

		#endregion // Private Methods

		#endregion //Methods
	}
}
