/*
 * Writes a report label into the Excel worksheet being built, either as a cell value with cell
 * formatting or as a rectangle shape carrying the text. BeginRender moves the layout manager's
 * current cell only when outside a table, then takes the text from the label or from its
 * deserialized "Text" binding, and then branches on ConvertToShape.GetConvert. The shape branch
 * queues the shape in the document's ShapesToAdd, together with its z-index and a font-setting
 * callback; the section renderer later adds the shape to the worksheet and runs the callback. The
 * cell branch writes the value and applies font, fill, borders and alignment through the style
 * helpers. Those helpers read the InTable flag and the transparency flags that the table renderers
 * keep on the document.
 */
using System;
using System.Globalization;
using System.Linq;
using Infragistics.Documents.Excel;
using Infragistics.Reports.Engine;
using Infragistics.Reports.Expressions;
using Infragistics.Reports.Instance;
using Infragistics.Documents.Excel.PredefinedShapes;

namespace Infragistics.Reports.Excel
{
    /// <summary>
    /// Defines the ExcelLabelRenderer
    /// </summary>
    /// <seealso cref="Infragistics.Reports.Engine.IReportItemRenderer" />
    [ItemRendererAttribute(ReportItemType = typeof(Infragistics.Reports.Instance.Label), Platform = new string[] { "XLS", "XLSX" })]
    internal class ExcelLabelRenderer : IReportItemRenderer
    {
        /// <summary>
        /// Defines the MaxTextLength
        /// </summary>
        private const int MaxTextLength = 32767;

        /// <summary>
        /// The BeginRender
        /// </summary>
        /// <param name="document">The document<see cref="IRenderableElementRenderer"/></param>
        /// <param name="element">The element<see cref="IRenderableElement"/></param>
        /// <returns>The <see cref="Infragistics.Reports.Instance.RenderResult"/></returns>
        public Infragistics.Reports.Instance.RenderResult BeginRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            ExcelDocument excelDocument = document as ExcelDocument;

            Infragistics.Reports.Instance.Label label = element as Infragistics.Reports.Instance.Label;

            // Both casts must succeed. Any other document or element type returns RenderFailed
            // before the worksheet is touched.
            if (excelDocument == null || label == null)
            {
                return RenderResult.RenderFailed;
            }

            // Inside a table the current cell is not moved here, so the label lands wherever the
            // layout manager's current cell already points. Outside a table the position is
            // derived from the label itself.
            if (!excelDocument.InTable)
            {
                excelDocument.LayoutManager.AdjustCellPosition(label);
            }

            // Text longer than MaxTextLength is cut to its first 32767 characters, which is the
            // Excel limit for text in one cell. For example, a 40000-character text keeps
            // characters 0 to 32766. Shorter text passes through unchanged.
            string labelText = label.Text.Length <= MaxTextLength ? label.Text : label.Text.Substring(0, MaxTextLength);

            // The cell's own format is taken first. The cell branch swaps it for the merged
            // region's format when the cell belongs to a merged region.
            WorksheetCell currentWorksheetCell = excelDocument.LayoutManager.CurrentCell;
            IWorksheetCellFormat currentCellFormat = currentWorksheetCell.CellFormat;

            // The truncated text is the default value. A "Text" binding, when present, can replace
            // it with a typed value such as a number, so the cell stores that type instead of a
            // string.
            Infragistics.Models.Data.DataCollection<BindingValue> excelValues = ReportItemProperties.GetBindingValues(label);

            object textValue = labelText;

            if (excelValues != null)
            {
                // Only the first binding whose Name equals "Text" is used. The string Equals is
                // ordinal and case-sensitive, and all other bindings are ignored.
                BindingValue textBindingValue = excelValues.FirstOrDefault(bv => bv.Name.Equals("Text"));

                if (textBindingValue != null)
                {
                    // A binding with no value is given the truncated label text. This changes the
                    // binding object itself, and the conversion below then runs on that text.
                    if (textBindingValue.Value == null)
                    {
                        textBindingValue.Value = textValue;
                    }

                    // Any conversion failure falls back to the truncated label text as a string.
                    // Examples are text that can't be parsed as the declared type, or a type name
                    // that Type.GetType can't resolve.
                    try
                    {
                        if (textBindingValue.Value != null)
                        {
                            textValue = GetDeserializedValue(textBindingValue);
                        }
                    }
                    catch (Exception)
                    {
                        textValue = labelText;
                    }
                }
            }
            // ConvertToShape decides for each label whether it becomes a floating rectangle shape
            // instead of cell content.
            if (ConvertToShape.GetConvert(label))
            {
                RectangleShape textShape = new RectangleShape();
                // Shape text is always a string, so the typed value is turned back into text. A
                // null value gives empty text.
                textShape.Text = new FormattedText(textValue != null ? textValue.ToString() : string.Empty);

                // Vertical alignment goes on the text body, and horizontal alignment goes on each
                // of its paragraphs.
                SetTextAlignment(label, textShape.Text);

                // When the current cell is part of a merged region, the shape takes the bounds of
                // the whole region and the region is then unmerged. The shape then sits over
                // individual cells. Otherwise the shape covers only the current cell.
                if (excelDocument.LayoutManager.CurrentCell.AssociatedMergedCellsRegion != null)
                {
                    textShape.SetBoundsInTwips(excelDocument.ActiveWorksheet, excelDocument.LayoutManager.CurrentCell.AssociatedMergedCellsRegion.GetBoundsInTwips());
                    excelDocument.LayoutManager.UnmergeRegion();
                }
                else
                {
                    textShape.SetBoundsInTwips(excelDocument.ActiveWorksheet, excelDocument.LayoutManager.CurrentCell.GetBoundsInTwips());
                }

                // Set field background(fill) and border color, thickness
                textShape.Fill = ExcelDocument.GetShapeFill(label.Background);
                // The fill comes from the label background. The outline comes from the label's
                // border thickness and border colour.
                textShape.Outline = ExcelDocument.GetShapeOutline(label.BorderThickness, label.BorderColor);

                // The shape is stored with its z-index instead of being added here. The section's
                // EndRender adds queued shapes in ascending z-index order and then runs this
                // callback. So the font is set on the first run of the text only after the shape
                // is on the sheet. The foreground is blended against white, not against any cell
                // fill.
                excelDocument.ShapesToAdd.Add(textShape, new Tuple<int, Action>(label.ZIndex, () =>
                {
                    SetFont(label, textShape.Text.GetFont(0), ExcelDocument.WhiteColor);
                }));
            }
            else
            {
                // In a merged region the value and the format go on the region instead of the
                // single cell, so the styling below covers the whole merged area.
                if (currentWorksheetCell.AssociatedMergedCellsRegion != null)
                {
                    currentCellFormat = currentWorksheetCell.AssociatedMergedCellsRegion.CellFormat;
                    currentWorksheetCell.AssociatedMergedCellsRegion.Value = textValue;
                }
                else
                {
                    currentWorksheetCell.Value = textValue;
                }
                // Styling runs after the value is written. Wrap text is then forced on, so long
                // text breaks inside the cell width instead of spilling over.
                ApplyStyle(excelDocument, label, currentCellFormat);
                currentCellFormat.WrapText = ExcelDefaultableBoolean.True;
            }

            // Both branches return DoNotRender once the worksheet has been written.
            return RenderResult.DoNotRender;
        }

        /// <summary>
        /// The EndRender
        /// </summary>
        /// <param name="document">The document<see cref="IRenderableElementRenderer"/></param>
        /// <param name="element">The element<see cref="IRenderableElement"/></param>
        /// <returns>The <see cref="Infragistics.Reports.Instance.RenderResult"/></returns>
        public Infragistics.Reports.Instance.RenderResult EndRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            // All work happens in BeginRender, so EndRender only reports DoNotRender.
            return RenderResult.DoNotRender;
        }

        /// <summary>
        /// The SetTextAlignment
        /// </summary>
        /// <param name="label">The label<see cref="Infragistics.Reports.Instance.Label"/></param>
        /// <param name="text">The text<see cref="FormattedText"/></param>
        private static void SetTextAlignment(Infragistics.Reports.Instance.Label label, FormattedText text)
        {
            // Maps the label's alignments onto the shape text. Any value outside the three listed
            // cases falls back to Top vertically and Left horizontally. The cell helpers behave
            // differently: they leave the format unchanged for such values.
            VerticalTextAlignment excelVerticalTextAlignment;
            HorizontalTextAlignment excelHorizontalTextAlignment;

            switch (label.VerticalTextAlignment)
            {
                case Infragistics.Reports.Instance.VerticalAlign.Top:
                    excelVerticalTextAlignment = VerticalTextAlignment.Top;
                    break;

                case Infragistics.Reports.Instance.VerticalAlign.Center:
                    excelVerticalTextAlignment = VerticalTextAlignment.Center;
                    break;

                case Infragistics.Reports.Instance.VerticalAlign.Bottom:
                    excelVerticalTextAlignment = VerticalTextAlignment.Bottom;
                    break;

                default:
                    excelVerticalTextAlignment = VerticalTextAlignment.Top;
                    break;
            }

            // Set Text vertical alignment
            text.VerticalAlignment = excelVerticalTextAlignment;

            switch (label.HorizontalTextAlignment)
            {
                case Infragistics.Reports.Instance.TextAlign.Left:
                    excelHorizontalTextAlignment = HorizontalTextAlignment.Left;
                    break;

                case Infragistics.Reports.Instance.TextAlign.Center:
                    excelHorizontalTextAlignment = HorizontalTextAlignment.Center;
                    break;

                case Infragistics.Reports.Instance.TextAlign.Right:
                    excelHorizontalTextAlignment = HorizontalTextAlignment.Right;
                    break;

                default:
                    excelHorizontalTextAlignment = HorizontalTextAlignment.Left;
                    break;
            }

            // Set Text horizontal alignment
            foreach (FormattedTextParagraph paragraph in text.Paragraphs)
            {
                // Horizontal alignment is a paragraph property, so every paragraph of the text
                // gets the same value.
                paragraph.Alignment = excelHorizontalTextAlignment;
            }
        }

        /// <summary>
        /// The GetDeserializedValue
        /// </summary>
        /// <param name="textBindingValue">The textBindingValue<see cref="BindingValue"/></param>
        /// <returns>The <see cref="object"/></returns>
        private static object GetDeserializedValue(BindingValue textBindingValue)
        {
            var shouldUseDouble = false;

            if (BasicTypes.Instance.SingleTypeName.Equals(textBindingValue.Type) || BasicTypes.Instance.DecimalTypeName.Equals(textBindingValue.Type))
            {
                shouldUseDouble = true;
            }

            if (!shouldUseDouble)
            {
                return Convert.ChangeType(textBindingValue.Value, Type.GetType(textBindingValue.Type), CultureInfo.InvariantCulture);
            }

            return Convert.ToDouble(textBindingValue.Value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The ApplyStyle
        /// </summary>
        /// <param name="excelDocument">The excelDocument<see cref="ExcelDocument"/></param>
        /// <param name="label">The label<see cref="Infragistics.Reports.Instance.Label"/></param>
        /// <param name="cellFormat">The cellFormat<see cref="IWorksheetCellFormat"/></param>
        private static void ApplyStyle(ExcelDocument excelDocument, Infragistics.Reports.Instance.Label label, IWorksheetCellFormat cellFormat)
        {
            // The font colour is blended against the cell background as it stands before this
            // label's fill is applied, for example a section background. A label background with
            // alpha 0 leaves the existing fill in place. Any other alpha is blended against the
            // current cell format before it is used as a solid fill. Borders are set after the
            // fill, so their colours blend against the new background.
            SetFont(label, cellFormat.Font, ExcelDocument.GetCurrentCellBackground(cellFormat));

            if (ExcelDocument.GetWinColor(label.Background).A > 0)
            {
                cellFormat.Fill = CellFill.CreateSolidFill(ExcelDocument.GetAlphaBlendedColor(label.Background, cellFormat));
            }

            SetBorders(excelDocument, label, cellFormat);
            SetHorizontalAlignment(label, cellFormat);
            SetVerticalAlignment(label, cellFormat);
        }

        #region StyleSetHelpers

        /// <summary>
        /// The SetFont
        /// </summary>
        /// <param name="label">The label<see cref="Infragistics.Reports.Instance.Label"/></param>
        /// <param name="font">The font<see cref="IWorkbookFont"/></param>
        /// <param name="background">The background<see cref="System.Drawing.Color"/></param>
        private static void SetFont(Infragistics.Reports.Instance.Label label, IWorkbookFont font, System.Drawing.Color background)
        {
            // Used by both the cell path and the deferred shape callback. The caller supplies the
            // background against which the foreground's alpha is blended. Font height is in twips,
            // so a 12 pt size gives 240, and the int cast drops any fraction. Bold and italic are
            // set only for exactly Bold and Italic; every other weight or style clears them.
            // Underline is either single or none.
            font.Name = label.FontFamily;
            font.Height = (int)label.FontSize.InTwips;
            font.Bold = label.FontWeight == Infragistics.Reports.FontWeight.Bold ? ExcelDefaultableBoolean.True : ExcelDefaultableBoolean.False;
            font.Italic = label.FontStyle == Infragistics.Reports.FontStyle.Italic ? ExcelDefaultableBoolean.True : ExcelDefaultableBoolean.False;
            font.ColorInfo = ExcelDocument.GetAlphaBlendedColor(ExcelDocument.GetWinColor(label.Foreground), background);
            font.UnderlineStyle = label.TextDecoration == Infragistics.Reports.TextDecoration.Underline ? FontUnderlineStyle.Single : FontUnderlineStyle.None;
        }

        /// <summary>
        /// The SetBorders
        /// </summary>
        /// <param name="excelDocument">The excelDocument<see cref="ExcelDocument"/></param>
        /// <param name="label">The label<see cref="Infragistics.Reports.Instance.Label"/></param>
        /// <param name="cellFormat">The cellFormat<see cref="IWorksheetCellFormat"/></param>
        private static void SetBorders(ExcelDocument excelDocument, Infragistics.Reports.Instance.Label label, IWorksheetCellFormat cellFormat)
        {
            // Label borders are applied outside tables. Inside a table they are applied only when
            // both the grid lines and the table border are transparent; otherwise the borders the
            // table field renderer set on this cell are kept. The two flags hold whatever the
            // table field renderer last stored on the document.
            if (!excelDocument.InTable || (excelDocument.IsGridLinesTransparent && excelDocument.IsTableBorderColorTransparent))
            {
                // Each side's style comes from the matching side of the border thickness. The
                // colour step below may still remove or colour these styles.
                cellFormat.TopBorderStyle = ExcelDocument.GetBorderStyle(label.BorderThickness.Top);
                cellFormat.LeftBorderStyle = ExcelDocument.GetBorderStyle(label.BorderThickness.Left);
                cellFormat.BottomBorderStyle = ExcelDocument.GetBorderStyle(label.BorderThickness.Bottom);
                cellFormat.RightBorderStyle = ExcelDocument.GetBorderStyle(label.BorderThickness.Right);

                System.Drawing.Color borderColor = ExcelDocument.GetWinColor(label.BorderColor);
                // A colour with alpha 0 counts as transparent. The two helpers below react to it
                // differently.
                bool isBorderTransparent = borderColor.A == 0;

                if (excelDocument.InTable)
                {
                    // In a table, a transparent colour keeps the styles set above and only skips
                    // colouring them.
                    SetTableCellBorders(cellFormat, borderColor, isBorderTransparent);
                }
                else
                {
                    // Outside a table, a transparent colour removes every side that had a style.
                    SetStandaloneLabelBorders(cellFormat, borderColor, isBorderTransparent);
                }
            }
        }

        /// <summary>
        /// The SetTableCellBorders
        /// </summary>
        /// <param name="cellFormat">The cellFormat<see cref="IWorksheetCellFormat"/></param>
        /// <param name="borderColor">The borderColor<see cref="System.Drawing.Color"/></param>
        /// <param name="isBorderTransparent">The isBorderTransparent<see cref="bool"/></param>
        private static void SetTableCellBorders(IWorksheetCellFormat cellFormat, System.Drawing.Color borderColor, bool isBorderTransparent)
        {
            // The border colour is blended once against the current cell background. It is written
            // only to sides whose style isn't None. With a transparent colour no side is coloured,
            // and the styles stay as they are.
            WorkbookColorInfo tmpColor = ExcelDocument.GetAlphaBlendedColor(borderColor, ExcelDocument.GetCurrentCellBackground(cellFormat));

            if (cellFormat.TopBorderStyle != CellBorderLineStyle.None && !isBorderTransparent)
            {
                cellFormat.TopBorderColorInfo = tmpColor;
            }

            if (cellFormat.LeftBorderStyle != CellBorderLineStyle.None && !isBorderTransparent)
            {
                cellFormat.LeftBorderColorInfo = tmpColor;
            }

            if (cellFormat.BottomBorderStyle != CellBorderLineStyle.None && !isBorderTransparent)
            {
                cellFormat.BottomBorderColorInfo = tmpColor;
            }

            if (cellFormat.RightBorderStyle != CellBorderLineStyle.None && !isBorderTransparent)
            {
                cellFormat.RightBorderColorInfo = tmpColor;
            }
        }

        /// <summary>
        /// The SetStandaloneLabelBorders
        /// </summary>
        /// <param name="cellFormat">The cellFormat<see cref="IWorksheetCellFormat"/></param>
        /// <param name="borderColor">The borderColor<see cref="System.Drawing.Color"/></param>
        /// <param name="isBorderTransparent">The isBorderTransparent<see cref="bool"/></param>
        private static void SetStandaloneLabelBorders(IWorksheetCellFormat cellFormat, System.Drawing.Color borderColor, bool isBorderTransparent)
        {
            // Uses the same blend as the table variant. The difference is that a transparent
            // colour turns each styled side to None instead of leaving it. Sides already at None
            // are never touched.
            WorkbookColorInfo tmpColor = ExcelDocument.GetAlphaBlendedColor(borderColor, ExcelDocument.GetCurrentCellBackground(cellFormat));

            if (cellFormat.TopBorderStyle != CellBorderLineStyle.None)
            {
                if (isBorderTransparent)
                {
                    cellFormat.TopBorderStyle = CellBorderLineStyle.None;
                }
                else
                {
                    cellFormat.TopBorderColorInfo = tmpColor;
                }
            }

            if (cellFormat.LeftBorderStyle != CellBorderLineStyle.None)
            {
                if (isBorderTransparent)
                {
                    cellFormat.LeftBorderStyle = CellBorderLineStyle.None;
                }
                else
                {
                    cellFormat.LeftBorderColorInfo = tmpColor;
                }
            }

            if (cellFormat.BottomBorderStyle != CellBorderLineStyle.None)
            {
                if (isBorderTransparent)
                {
                    cellFormat.BottomBorderStyle = CellBorderLineStyle.None;
                }
                else
                {
                    cellFormat.BottomBorderColorInfo = tmpColor;
                }
            }

            if (cellFormat.RightBorderStyle != CellBorderLineStyle.None)
            {
                if (isBorderTransparent)
                {
                    cellFormat.RightBorderStyle = CellBorderLineStyle.None;
                }
                else
                {
                    cellFormat.RightBorderColorInfo = tmpColor;
                }
            }
        }

        /// <summary>
        /// The SetHorizontalAlignment
        /// </summary>
        /// <param name="label">The label<see cref="Infragistics.Reports.Instance.Label"/></param>
        /// <param name="cellFormat">The cellFormat<see cref="IWorksheetCellFormat"/></param>
        private static void SetHorizontalAlignment(Infragistics.Reports.Instance.Label label, IWorksheetCellFormat cellFormat)
        {
            // Only Left, Center and Right change the cell. Any other value keeps the alignment the
            // format already has.
            switch (label.HorizontalTextAlignment)
            {
                case Infragistics.Reports.Instance.TextAlign.Left:
                    cellFormat.Alignment = HorizontalCellAlignment.Left;
                    break;

                case Infragistics.Reports.Instance.TextAlign.Center:
                    cellFormat.Alignment = HorizontalCellAlignment.Center;
                    break;

                case Infragistics.Reports.Instance.TextAlign.Right:
                    cellFormat.Alignment = HorizontalCellAlignment.Right;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// The SetVerticalAlignment
        /// </summary>
        /// <param name="label">The label<see cref="Infragistics.Reports.Instance.Label"/></param>
        /// <param name="cellFormat">The cellFormat<see cref="IWorksheetCellFormat"/></param>
        private static void SetVerticalAlignment(Infragistics.Reports.Instance.Label label, IWorksheetCellFormat cellFormat)
        {
            // Only Top, Center and Bottom change the cell. Any other value keeps the existing
            // vertical alignment.
            switch (label.VerticalTextAlignment)
            {
                case Infragistics.Reports.Instance.VerticalAlign.Top:
                    cellFormat.VerticalAlignment = VerticalCellAlignment.Top;
                    break;

                case Infragistics.Reports.Instance.VerticalAlign.Center:
                    cellFormat.VerticalAlignment = VerticalCellAlignment.Center;
                    break;

                case Infragistics.Reports.Instance.VerticalAlign.Bottom:
                    cellFormat.VerticalAlignment = VerticalCellAlignment.Bottom;
                    break;

                default:
                    break;
            }
        }
        #endregion //StyleSetHelpers
    }
}
