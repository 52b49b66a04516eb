/*
 * Renders a ReportDefinition to PDF with the PdfFileWriter library, placing each page definition's
 * items top-down inside the shared frameArea rectangle. CreateReport stores options, fonts and
 * text controls in fields and writes document info. It then adds a page per definition and lays
 * out its tables, images, section titles and signatures, starting new pages when space runs short.
 * Only after all content exists does it revisit every page to draw the header, footer and "Page n
 * of total" text, since the total is known only then.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;

using PdfFileWriter;

using Color = System.Drawing.Color;
using ContentAlignment = System.Drawing.ContentAlignment;
using Font = System.Drawing.Font;
using FontStyle = System.Drawing.FontStyle;
using HorizontalAlignment = System.Windows.HorizontalAlignment;

namespace ElleVo.ReportBuilder
{
	/// <summary>
	/// Holds per-run state in fields that each CreateReport call overwrites, so one instance builds
	/// one report at a time and the private layout methods depend on CreateReport having set those
	/// fields first.
	/// </summary>
	public class PdfBuilder
	{
		private PdfBuilderOptions options;
		private PdfDocument document;
		/// <summary>
		/// Current writable rectangle in points, with y growing upward; reset by AddPageToDocument
		/// for each new page and moved by header, footer and signature drawing.
		/// </summary>
		private PdfRectangle frameArea;

		private PdfFont bodyNormal;
		private PdfFont bodyBold;
		/// <summary>
		/// Shared text controls; AddSectionTitle and AddImage change Justify or FontSize
		/// temporarily and restore the previous values before returning.
		/// </summary>
		private PdfDrawTextCtrl titleTextCtrl;
		private PdfDrawTextCtrl sectionTextCtrl;
		private PdfDrawTextCtrl bodyTextCtrl;

		/// <summary>
		/// Creates or truncates the file and delegates to the stream overload; the using block
		/// closes the file whether that call returns or throws.
		/// </summary>
		public void CreateReport(PdfBuilderOptions options, ReportDefinition reportDefinition, string fileName)
		{
			using (var stream = File.Create(fileName))
			{
				CreateReport(options, reportDefinition, stream);
			}
		}

		public void CreateReport(PdfBuilderOptions options, ReportDefinition reportDefinition, Stream stream)
		{
			this.options = options;

			// All later coordinates are in points, and the same paper type from options is reused
			// for every page added afterwards.
			document = new PdfDocument(options.PaperSize.ToPaperType(), false, UnitOfMeasure.Point, stream);
			try
			{
				bodyNormal = PdfFont.CreatePdfFont(document, options.FontFamilyBody, FontStyle.Regular, true);
				bodyBold = PdfFont.CreatePdfFont(document, options.FontFamilyBody, FontStyle.Bold, true);

				// Table titles use this control, which is bold at the body font size rather than
				// the section title size.
				titleTextCtrl = new(bodyBold, options.FontSizeBody) { Justify = TextJustify.Left };
				sectionTextCtrl = new(bodyBold, options.FontSizeSectionTitle) { Justify = TextJustify.Left };
				bodyTextCtrl = new(bodyNormal, options.FontSizeBody) { Justify = TextJustify.Left };

				var info = PdfInfo.CreatePdfInfo(document);

				// Only non-blank metadata values are written to the document info.
				if (!string.IsNullOrWhiteSpace(reportDefinition.Title))
				{
					info.Title(reportDefinition.Title);
				}

				if (!string.IsNullOrWhiteSpace(reportDefinition.Author))
				{
					info.Author(reportDefinition.Author);
				}

				if (!string.IsNullOrWhiteSpace(reportDefinition.Subject))
				{
					info.Subject(reportDefinition.Subject);
				}

				if (!string.IsNullOrWhiteSpace(reportDefinition.Keywords))
				{
					info.Keywords(reportDefinition.Keywords);
				}

				// Each page definition starts on a fresh page; AddPageContent may append further
				// pages when its items overflow.
				foreach (PageDefinition pageDefinition in reportDefinition.PageDefinitions)
				{
					// AddPageToDocument must run before AddPageContent because it resets
					// frameArea, whose Top is where the content starts.
					PdfPage page = AddPageToDocument(options.PaperSize.ToPaperType(), reportDefinition.HeaderDefinition, reportDefinition.FooterDefinition, pageDefinition.IsLandscape);

					AddPageContent(page, pageDefinition, reportDefinition.HeaderDefinition, reportDefinition.FooterDefinition, pageDefinition.IsLandscape);
				}

				// Apply a header and footer at the end in order to know how many pages we have to put in the number...

				for (int iPage = 0; iPage < document.PageCount; iPage++)
				{
					var page = document.GetPage(iPage);

					// Header and footer are drawn on every page, including pages the table code or
					// overflow handling added.
					DrawPageHeader(page, reportDefinition.HeaderDefinition);
					DrawPageFooter(page, reportDefinition.FooterDefinition);
				}

				// Numbers go on the footer baseline, right-aligned, so they share a line with the
				// left-aligned footer Line1.
				AddPageNumbers(reportDefinition.FooterDefinition);

				// The document is disposed in the finally block even when layout or CreateFile
				// throws.
				document.CreateFile();
			}
			finally
			{
				document?.Dispose();
			}
		}

		/// <summary>
		/// Appends a page and resets frameArea: left and right from the left margin and the display
		/// width, top and bottom from the margins shrunk by the header and footer reserves. The
		/// header and footer definitions only size that reserve here. Example: page height 792 and
		/// top margin 36 give top 756; a 42-point header reserve leaves frameArea.Top at 714.
		/// </summary>
		private PdfPage AddPageToDocument(PaperType paperType, HeaderDefinition headerDefinition, FooterDefinition footerDefinition, bool landscape = false)
		{
			PdfPage page = new(document, paperType, landscape);

			var content = new PdfContents(page);

			// Reserve room at the top and bottom of the frame area for headers and footers...

			double width = page.DisplayWidth(options);
			double top = page.Height() - options.Margin.Top;
			double left = options.Margin.Left;
			double bottom = options.Margin.Bottom;
			double right = left + width;

			frameArea = new(left, bottom, right, top);

			frameArea.Top -= CalculateHeaderHeight(headerDefinition);
			frameArea.Bottom += CalculateFooterHeight(footerDefinition);

			return page;
		}

		/// <summary>
		/// Reserve equals both lines' spacing and descent plus 15 points of padding, using bold
		/// because the header lines are drawn bold. Example: spacings 12 and 10 with descents 3 and
		/// 2 give 12 + 10 + 3 + 2 + 15 = 42.
		/// </summary>
		private double CalculateHeaderHeight(HeaderDefinition headerDefinition)
		{
			double fontSize1 = headerDefinition.FontSize1;
			double fontSize2 = headerDefinition.FontSize2;

			PdfDrawTextCtrl line1TextCtrl = new(bodyBold, fontSize1) { Justify = TextJustify.Left };
			PdfDrawTextCtrl line2TextCtrl = new(bodyBold, fontSize2) { Justify = TextJustify.Left };

			return line1TextCtrl.LineSpacing + line2TextCtrl.LineSpacing + line1TextCtrl.TextDescent + line2TextCtrl.TextDescent
			       + 15.0;
		}

		/// <summary>
		/// Two footer line spacings: one for Line1 on the bottom margin and one for the gap above
		/// the rule drawn over it, matching where DrawPageFooter leaves frameArea.Bottom.
		/// </summary>
		private double CalculateFooterHeight(FooterDefinition footerDefinition)
		{
			double fontSizeFooter = footerDefinition.FontSize;

			PdfDrawTextCtrl footerTextCtrl = new(bodyNormal, fontSizeFooter) { Justify = TextJustify.Left };

			return footerTextCtrl.LineSpacing * 2;
		}

		/// <summary>
		/// Draws a rule at the top margin, bold Line1 and Line2 below it, a second rule under
		/// Line2's descent, and a logo in a box at the right between the two rules.
		/// </summary>
		private void DrawPageHeader(PdfPage page, HeaderDefinition headerDefinition)
		{
			const double borderWidth = 1d;

			double fontSize1 = headerDefinition.FontSize1;
			double fontSize2 = headerDefinition.FontSize2;

			double width = page.DisplayWidth(options);
			double top = page.Height() - options.Margin.Top;
			double left = options.Margin.Left;
			double right = left + width;

			PdfContents content = page.GetCurrentContents();

			double yPosition = top;

			content.DrawLine(new LineD(left, yPosition, right, yPosition), (float)borderWidth, headerDefinition.BorderColor.ToDrawingColor());

			PdfDrawTextCtrl line1TextCtrl = new(bodyBold, fontSize1) { Justify = TextJustify.Left };
			PdfDrawTextCtrl line2TextCtrl = new(bodyBold, fontSize2) { Justify = TextJustify.Left };

			// Text is placed by baseline, so y drops by a full line spacing before each line to
			// keep the text below the rule.
			yPosition -= line1TextCtrl.LineSpacing;

			// Blank lines draw nothing but still consume their spacing, so the header height never
			// depends on its text.
			if (!string.IsNullOrWhiteSpace(headerDefinition.Line1))
			{
				content.DrawText(line1TextCtrl, left, yPosition, headerDefinition.Line1);
			}

			yPosition -= line2TextCtrl.LineSpacing;

			if (!string.IsNullOrWhiteSpace(headerDefinition.Line2))
			{
				content.DrawText(line2TextCtrl, left, yPosition, headerDefinition.Line2);
			}

			yPosition -= line2TextCtrl.TextDescent;

			content.DrawLine(new LineD(left, yPosition, right, yPosition), (float)borderWidth, headerDefinition.BorderColor.ToDrawingColor());

			PdfImage image = new(document) { Resolution = options.Dpi };

			// A missing logo file falls back to a built-in application resource image loaded
			// through a pack URI.
			var logoFileName = File.Exists(headerDefinition.LogoFilePath)
				? new Uri(headerDefinition.LogoFilePath)
				: new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/dorneTiaLogoSmall.png");

			var logo = new BitmapImage(logoFileName);
			image.LoadImage(logo.ImageWpfToGdi());

			// The box covers the rightmost 100 points of the header, inset by the border width
			// from both rules, and the logo is fitted into it aligned middle-right.
			PdfRectangle imageBounds = new(right - 100, yPosition + borderWidth, right, top - borderWidth);

			PdfRectangle imageArea = PdfImageSizePos.ImageArea(image, imageBounds, ContentAlignment.MiddleRight);

			content.DrawImage(image, imageArea);

			// Overwrites the shared frame top to 18 points below the lower rule.
			frameArea.Top = yPosition - 18;
		}

		/// <summary>
		/// Footer Line1 sits on the bottom margin baseline and a rule is drawn one line spacing
		/// above it.
		/// </summary>
		private void DrawPageFooter(PdfPage page, FooterDefinition footerDefinition)
		{
			const double borderWidth = 1d;

			double fontSize = footerDefinition.FontSize;

			PdfDrawTextCtrl textCtrl = new(bodyNormal, fontSize) { Justify = TextJustify.Left };

			double left = options.Margin.Left;
			double bottom = options.Margin.Bottom;
			double width = page.DisplayWidth(options);
			double right = left + width;

			PdfContents content = page.GetCurrentContents();

			if (!string.IsNullOrWhiteSpace(footerDefinition.Line1))
			{
				content.DrawText(textCtrl, left, bottom, footerDefinition.Line1);
			}

			double yPosition = bottom + textCtrl.LineSpacing;

			content.DrawLine(new LineD(left, yPosition, right, yPosition), (float)borderWidth, footerDefinition.BorderColor.ToDrawingColor());

			// Leaves the frame bottom two line spacings above the margin, the same amount
			// CalculateFooterHeight reserved.
			frameArea.Bottom = yPosition + textCtrl.LineSpacing;
		}

		/// <summary>
		/// Right-justified at the right edge of the display width on the bottom margin baseline.
		/// Example: the third of five pages reads "Page 3 of 5".
		/// </summary>
		private void DrawPageNumber(PdfPage page, int pageNumber, int totalPages, FooterDefinition footerDefinition)
		{
			double fontSize = footerDefinition.FontSize;

			PdfDrawTextCtrl textCtrl = new(bodyNormal, fontSize) { Justify = TextJustify.Right };

			double width = page.DisplayWidth(options);
			double bottom = options.Margin.Bottom;
			double left = options.Margin.Left;
			double right = left + width;

			PdfContents content = page.GetCurrentContents();

			content.DrawText(textCtrl, right, bottom, $"Page {pageNumber} of {totalPages}");
		}

		/// <summary>
		/// Page indexes are zero-based but the printed numbers are one-based, and the total is read
		/// from PageCount once all content pages exist.
		/// </summary>
		private void AddPageNumbers(FooterDefinition footerDefinition)
		{
			for (int pageNumber = 0; pageNumber < document.PageCount; pageNumber++)
			{
				PdfPage page = document.GetPage(pageNumber);

				DrawPageNumber(page, pageNumber + 1, document.PageCount, footerDefinition);
			}
		}

		/// <summary>
		/// Walks the items top-down with yPosition as the next drawing position, which falls as
		/// items are placed; each Add method returns the new y. A null item list leaves only the
		/// header and footer on the page.
		/// </summary>
		private void AddPageContent(PdfPage page, PageDefinition pageDefinition, HeaderDefinition headerDefinition, FooterDefinition footerDefinition, bool landscape = false)
		{
			if (pageDefinition.ReportItems == null)
			{
				return;
			}

			double yPosition = frameArea.Top;

			foreach (ReportItem reportItem in pageDefinition.ReportItems)
			{
				// Before each item, a y under 100 points from the page bottom forces a new page,
				// whatever frameArea.Bottom is.
				if (yPosition < 100)
				{
					page = AddPageToDocument(options.PaperSize.ToPaperType(), headerDefinition, footerDefinition, landscape);

					yPosition = frameArea.Top;
				}

				switch (reportItem)
				{
					case BasicTableDefinition tableDefinition:

						// The space before an item is subtracted first, so the item's top sits
						// that far below the previous item.
						yPosition -= tableDefinition.SpaceBeforeItem;

						yPosition = AddBasicTable(page, tableDefinition, yPosition);

						// The table may have continued on pages added by the library, so later items
						// go on the last page.
						page = document.GetPage(document.PageCount - 1);

						// KeepWithNext drops the gap after the item so the next one follows
						// directly; section titles always apply SpaceAfterItem.
						if (!tableDefinition.KeepWithNext)
						{
							yPosition -= tableDefinition.SpaceAfterItem;
						}

						break;

					case ImageDefinition imageDefinition:

						yPosition -= imageDefinition.SpaceBeforeItem;

						// If the room between y and the frame bottom is below MinimumHeight, the
						// image moves to a new page and SpaceBeforeItem is reapplied from the new
						// top. Example: y 150 and bottom 80 leave 70, under a MinimumHeight of
						// 100.
						if (yPosition - frameArea.Bottom < imageDefinition.MinimumHeight)
						{
							page = AddPageToDocument(options.PaperSize.ToPaperType(), headerDefinition, footerDefinition, landscape);

							yPosition = frameArea.Top - imageDefinition.SpaceBeforeItem;
						}

						yPosition = AddImage(page, yPosition, imageDefinition);

						if (!imageDefinition.KeepWithNext)
						{
							yPosition -= imageDefinition.SpaceAfterItem;
						}

						break;

					case SectionTitle sectionTitle:

						yPosition -= sectionTitle.SpaceBeforeItem;

						yPosition = AddSectionTitle(page, sectionTitle, yPosition);

						yPosition -= sectionTitle.SpaceAfterItem;

						break;

					case SignatureDefinition signatureDefinition:

						// Signatures are anchored to the frame bottom, not to yPosition, and the
						// return value is ignored, so yPosition stays put while frameArea.Bottom
						// is raised.
						AddSignatureSection(page, frameArea.Bottom, signatureDefinition);

						break;
				}
			}
		}

		/// <summary>
		/// A blank title returns yOffset unchanged, so the surrounding spacing still applies.
		/// Otherwise the title's justification and size are applied to the shared control, x is
		/// taken from the frame's left, centre or right to suit the justification, and the control
		/// is restored after drawing.
		/// </summary>
		private double AddSectionTitle(PdfPage page, SectionTitle sectionTitle, double yOffset)
		{
			PdfContents content = page.GetCurrentContents();

			if (string.IsNullOrWhiteSpace(sectionTitle.Title))
			{
				return yOffset;
			}

			TextJustify resetJustify = sectionTextCtrl.Justify;
			double resetFontSize = sectionTextCtrl.FontSize;

			sectionTextCtrl.Justify = sectionTitle.Justify.ToPdfJustify();
			sectionTextCtrl.FontSize = sectionTitle.FontSize;

			double xPosition = sectionTextCtrl.Justify switch
			{
				TextJustify.Left => frameArea.Left,
				TextJustify.Center => frameArea.Left + frameArea.Width / 2,
				_ => frameArea.Right
			};

			content.DrawText(sectionTextCtrl, xPosition, yOffset, sectionTitle.Title);

			// The advance uses the title control's descent doubled, not the section control's; the
			// optional rule is drawn at this new y.
			yOffset -= titleTextCtrl.TextDescent * 2d;

			sectionTextCtrl.Justify = resetJustify;
			sectionTextCtrl.FontSize = resetFontSize;

			if (sectionTitle.AddLineAfter)
			{
				const double lineWidth = .75;

				double width = page.DisplayWidth(options);
				double left = options.Margin.Left;
				double right = left + width;

				content.DrawLine(new LineD(left, yOffset, right, yOffset), lineWidth);
			}

			return yOffset;
		}

		/// <summary>
		/// Draws an optional title, then sets up a PdfTable over the whole frame with its first row
		/// at yOffset, fills the header and each row, closes the table and returns the bottom of
		/// its last row.
		/// </summary>
		private double AddBasicTable(PdfPage page, BasicTableDefinition tableDefinition, double yOffset)
		{
			int chosenFontSize = tableDefinition.FontSize;
			string chosenFontFamily = tableDefinition.FontFamily;

			PdfContents content = page.GetCurrentContents();

			if (!string.IsNullOrWhiteSpace(tableDefinition.Title))
			{
				content.DrawText(titleTextCtrl, frameArea.Left, yOffset, tableDefinition.Title);

				yOffset -= titleTextCtrl.TextDescent * 2d;
			}

			PdfDrawTextCtrl normalCell = new(tableDefinition.DefaultCellStyle.ToPdfFont(document, tableDefinition.FontFamily), tableDefinition.FontSize);

			PdfDrawTextCtrl headerCell = new(tableDefinition.HeaderStyle.ToPdfFont(document, tableDefinition.FontFamily), tableDefinition.FontSize);

			PdfTable table = new(page, content, normalCell)
			{
				DefaultHeaderStyle =
				{
					Alignment = tableDefinition.HeaderStyle.ContentAlignment.ToContentAlignment(),
					BackgroundColor = tableDefinition.HeaderStyle.BackgroundColor.ToDrawingColor()
				}
			};

			table.DefaultHeaderStyle.TextColor = tableDefinition.HeaderStyle.TextColor.ToDrawingColor();
			table.DefaultHeaderStyle.MultiLineText = tableDefinition.HeaderStyle.IsMultiline;

			table.DefaultCellStyle.Alignment = tableDefinition.DefaultCellStyle.ContentAlignment.ToContentAlignment();
			table.DefaultCellStyle.BackgroundColor = tableDefinition.DefaultCellStyle.BackgroundColor.ToDrawingColor();
			table.DefaultCellStyle.TextColor = tableDefinition.DefaultCellStyle.TextColor.ToDrawingColor();

			table.DefaultCellStyle.MultiLineText = tableDefinition.DefaultCellStyle.IsMultiline;

			// The table area spans the full frame, while RowTopPosition starts the table at
			// yOffset rather than at the frame top.
			table.TableArea = new(frameArea.Left, frameArea.Bottom, frameArea.Right, frameArea.Top);
			table.RowTopPosition = yOffset;

			PdfTable t = table;

			// Header font and background with middle-left alignment, used for the first cell of
			// simple rows when IsFirstColumnHeader is set.
			PdfTableStyle firstColumnStyle = new(headerCell)
			{
				Alignment = Alignment.MiddleLeft.ToContentAlignment(),
				BackgroundColor = t.DefaultHeaderStyle.BackgroundColor
			};

			// Column widths are derived from the column definitions and the current frame width.
			t.SetColumnWidth(tableDefinition.ColumnDefinitions
																			.ToColumnWidths(frameArea.Right - frameArea.Left)
																			.ToArray());

			// Any other border value throws ArgumentOutOfRangeException before header or rows are
			// set.
			switch (tableDefinition.Border)
			{
				case TableBorderType.None:
					t.Borders.ClearAllBorders();
					break;
				case TableBorderType.Frame:
					t.Borders.ClearAllBorders();
					t.Borders.SetFrame(0.2, Color.Black);
					break;
				case TableBorderType.All:
					t.Borders.SetAllBorders(0.2, Color.Black);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			for (int i = 0; i < tableDefinition.Header.Length; i++)
			{
				t.Header[i].Style = tableDefinition.HeaderStyle.ToPdfStyle(document, chosenFontFamily, chosenFontSize);
				t.Header[i].Value = tableDefinition.Header[i];
			}

			if (tableDefinition.RowData.Any())
			{
				foreach (RowDefinition rowDefinition in tableDefinition.RowData)
				{
					PdfTableStyle rowStyle = rowDefinition.Style != null
						? rowDefinition.Style.ToPdfStyle(document, chosenFontFamily, chosenFontSize)
						: tableDefinition.DefaultCellStyle.ToPdfStyle(document, chosenFontFamily, chosenFontSize);

					// CellData takes precedence over SimpleRowData; per-cell styles fall back to
					// the row style, which falls back to DefaultCellStyle.
					if (rowDefinition.CellData != null && rowDefinition.CellData.Any())
					{
						for (int i = 0; i < rowDefinition.CellData.Length; i++)
						{
							CellDefinition cellDefinition = rowDefinition.CellData[i];
							t.Cell[i].Value = cellDefinition.Text;

							t.Cell[i].Style = cellDefinition.Style != null
								? cellDefinition.Style.ToPdfStyle(document, chosenFontFamily, chosenFontSize)
								: rowStyle;
						}
					}
					else if (rowDefinition.SimpleRowData != null && rowDefinition.SimpleRowData.Any())
					{
						for (int i = 0; i < rowDefinition.SimpleRowData.Length; i++)
						{
							// IsFirstColumnHeader only affects simple rows, never rows given as
							// CellData.
							if (i == 0 && tableDefinition.IsFirstColumnHeader)
							{
								t.Cell[i].Style = firstColumnStyle;
							}
							else
							{
								t.Cell[i].Style = rowStyle;
							}
							t.Cell[i].Value = rowDefinition.SimpleRowData[i];
						}
					}

					t.DrawRow();
				}
			}
			else
			{
				// With no rows, one empty row with zero minimum height and zero margin is drawn
				// before the table is closed.
				t.MinRowHeight = 0;
				t.DefaultCellStyle.Margin = new(0);
				t.DrawRow();
			}

			t.Close();

			return t.RowBottomPosition;
		}

		/// <summary>
		/// Draws an optional centred title, fits the image into the frame from y down to the frame
		/// bottom with room left for a caption, adds an optional border, and puts a centred caption
		/// under the image.
		/// </summary>
		private double AddImage(PdfPage page, double yOffset, ImageDefinition imageDefinition)
		{
			PdfContents content = page.GetCurrentContents();

			TextJustify resetJustify = sectionTextCtrl.Justify;

			if (!string.IsNullOrWhiteSpace(imageDefinition.Title))
			{
				sectionTextCtrl.Justify = TextJustify.Center;

				content.DrawText(sectionTextCtrl, (frameArea.Right - frameArea.Left) / 2 + frameArea.Left, yOffset, imageDefinition.Title);

				yOffset -= sectionTextCtrl.TextDescent * 2d;
			}

			sectionTextCtrl.Justify = resetJustify;

			PdfImage image = new(document) { Resolution = options.Dpi };

			image.LoadImage(imageDefinition.Image.ImageWpfToGdi());

			// One body line is kept free above the frame bottom when a caption exists, so the
			// caption stays inside the frame.
			double captionHeight = !string.IsNullOrWhiteSpace(imageDefinition.Caption) ? bodyTextCtrl.LineSpacing : 0;

			PdfRectangle totalArea;

			// Width is read as a percentage of the frame width, and values outside 1 to 99 use the
			// full width. Example: a frame 500 wide at 50 gives xOffset (500 - 250) / 2 = 125.
			if (imageDefinition.Width is > 0 and < 100)
			{
				double totalWidth = frameArea.Right - frameArea.Left;
				double xOffset = (totalWidth - totalWidth * imageDefinition.Width / 100) / 2;

				totalArea = new(frameArea.Left + xOffset, frameArea.Bottom + captionHeight, frameArea.Right - xOffset, yOffset);
			}
			else
			{
				totalArea = new(frameArea.Left, frameArea.Bottom + captionHeight, frameArea.Right, yOffset);
			}

			PdfRectangle imageArea = PdfImageSizePos.ImageArea(image, totalArea, ContentAlignment.TopCenter);

			content.DrawImage(image, imageArea);

			if (imageDefinition.HasBorder)
			{
				content.DrawRectangle(imageArea.Left, imageArea.Bottom, imageArea.Right, imageArea.Top);
			}

			// The next y follows the fitted image's bottom, not the bottom of the area it was
			// fitted into.
			yOffset = imageArea.Bottom;

			if (!string.IsNullOrWhiteSpace(imageDefinition.Caption))
			{
				yOffset -= bodyTextCtrl.LineSpacing;

				TextJustify resetJustify2 = bodyTextCtrl.Justify;

				bodyTextCtrl.Justify = TextJustify.Center;

				double xOffset = frameArea.Width / 2 + frameArea.Left;

				content.DrawText(bodyTextCtrl, xOffset, yOffset, imageDefinition.Caption);

				bodyTextCtrl.Justify = resetJustify2;

				yOffset -= bodyTextCtrl.LineSpacing;
			}

			return yOffset;
		}

		/// <summary>
		/// Builds two 144-point signature blocks upward from yStartBottom: contractor lines at the
		/// left frame edge and client lines at the right, with a rule above each block's text. Both
		/// sides use the same conditions, so their rules end at the same height.
		/// </summary>
		private double AddSignatureSection(PdfPage page, double yStartBottom, SignatureDefinition signatureDefinition)
		{
			PdfContents content = page.GetCurrentContents();

			int fontSize = 7;

			const double lineWidth = .75;
			const int signatureWidth = 144;

			double left = frameArea.Left;

			PdfDrawTextCtrl contractorTextCtrl = new(bodyNormal, fontSize)
			{
				Justify = TextJustify.Left
			};

			// The variable is reused: 7 points for the first signature line, 9 points for the
			// second.
			fontSize = 9;

			PdfDrawTextCtrl clientTextCtrl = new(bodyNormal, fontSize)
			{
				Justify = TextJustify.Left
			};

			double yPosition = yStartBottom;
			bool useLine = false;

			if (!string.IsNullOrWhiteSpace(signatureDefinition.ContractorLine1) || !string.IsNullOrWhiteSpace(signatureDefinition.ClientLine1))
			{
				content.DrawText(contractorTextCtrl, left, yPosition, signatureDefinition.ContractorLine1);

				// Here y grows upward, leaving one and a half line spacings between the first and
				// second lines.
				yPosition += contractorTextCtrl.LineSpacing * 1.5;

				useLine = true;
			}

			if (!string.IsNullOrWhiteSpace(signatureDefinition.ContractorLine2) || !string.IsNullOrWhiteSpace(signatureDefinition.ClientLine2))
			{
				content.DrawText(clientTextCtrl, left, yPosition, signatureDefinition.ContractorLine2);

				yPosition += clientTextCtrl.LineSpacing;

				useLine = true;
			}

			if (useLine)
			{
				content.DrawLine(new(left, yPosition, left + signatureWidth, yPosition), lineWidth, signatureDefinition.LineColor.ToDrawingColor());
			}

			// The right block restarts from the same bottom so it lines up with the left block.
			yPosition = yStartBottom;

			double left2 = frameArea.Right - signatureWidth;

			useLine = false;

			if (!string.IsNullOrWhiteSpace(signatureDefinition.ContractorLine1) || !string.IsNullOrWhiteSpace(signatureDefinition.ClientLine1))
			{
				content.DrawText(contractorTextCtrl, left2, yPosition, signatureDefinition.ClientLine1);

				yPosition += contractorTextCtrl.LineSpacing * 1.5;

				useLine = true;
			}

			if (!string.IsNullOrWhiteSpace(signatureDefinition.ContractorLine2) || !string.IsNullOrWhiteSpace(signatureDefinition.ClientLine2))
			{
				content.DrawText(clientTextCtrl, left2, yPosition, signatureDefinition.ClientLine2);

				yPosition += clientTextCtrl.LineSpacing;

				useLine = true;
			}

			if (useLine)
			{
				content.DrawLine(new(left2, yPosition, left2 + signatureWidth, yPosition), lineWidth, signatureDefinition.LineColor.ToDrawingColor());
			}

			yPosition += clientTextCtrl.LineSpacing;

			// Raising the frame bottom one 9-point line above the rules shrinks the room left for
			// later items on the page.
			frameArea.Bottom = yPosition;

			return yPosition;
		}
	}
}
