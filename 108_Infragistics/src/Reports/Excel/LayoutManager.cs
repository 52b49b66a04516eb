/*
 * Places report items onto cells of the active worksheet. Column widths come from a ColumnsManager
 * built once per document, and row heights come from a RowsManager rebuilt each time Section is
 * assigned. Row lookups go through the current RowsManager, so Section must be set before any row
 * query. Callers fix Row, Column and their spans through AdjustCellPosition and then read
 * CurrentCell, which finds a free cell in that column and merges the spanned region. Rows found
 * within a section are relative to it, and RowOffset, grown by the row count of each section
 * replaced, turns them into worksheet rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Infragistics.Documents.Excel;
using Infragistics.Reports.Instance;

namespace Infragistics.Reports.Excel
{
    internal class LayoutManager : ILayoutManager
    {
        /// <summary>
        /// Both tolerances are in twips, the unit of the widths, heights and item keys they are
        /// compared with. An edge within this distance of a column or row boundary snaps to that
        /// boundary.
        /// </summary>
        private const long HorizontalAlignmentTolerance = 120;
        private const long VerticalAlignmentTolerance = 60;

        private readonly ExcelDocument _excelDocument;
        private readonly Report _report;
        private readonly ColumnsManager _columnsManager;

        private Section _section;

        private RowsManager _rowsManager;
        private WorksheetCell _currentCell;

        public int Row { get; set; }
        public int Column { get; set; }
        public int RowSpan { get; set; }
        public short ColumnSpan { get; set; }
        public int RowOffset { get; set; }
        public double ExtraOffset { get; set; }

        #region ILayoutManager Members

        internal LayoutManager(ExcelDocument excelDocument, Report report)
        {
            _excelDocument = excelDocument;
            _report = report;
            // In the code here, column widths are generated only in the constructor, so every
            // section that follows shares them.
            _columnsManager = new ColumnsManager(_report, _excelDocument.Workbook, HorizontalAlignmentTolerance);
            _columnsManager.GenerateWidths(_excelDocument.ActiveWorksheet.Columns);
        }

        public IList<long> WorksheetColumnWidths
        {
            get
            {
                return _columnsManager.ColumnWidths;
            }
        }

        public IList<long> RowHeights
        {
            get
            {
                return _rowsManager.RowHeights;
            }
        }

        public Section Section
        {
            get
            {
                return _section;
            }
            set
            {
                // Before switching, the old section's row count is added to RowOffset so the new
                // section's rows start below it. That count is read after GenerateHeights, so it
                // includes rows split for height. The new RowsManager then writes its heights onto
                // worksheet rows from RowOffset onward.
                if (_rowsManager != null && _rowsManager.RowHeights.Count > 0)
                    RowOffset += _rowsManager.RowHeights.Count;

                _section = value;
                _rowsManager = new RowsManager(_section, RowOffset, HorizontalAlignmentTolerance, VerticalAlignmentTolerance);
                _rowsManager.GenerateHeights(_excelDocument.ActiveWorksheet.Rows);
            }
        }

        public ColumnData GetColumnDataForItem(ReportItem item)
        {
            ReportItem relatedReportItem = item.RelatedReportItem;
            if (relatedReportItem == null)
            {
                return null;
            }

            // A section starts at the left edge and spans the sum of all worksheet column widths,
            // so it covers every column.
            if (item is Section)
            {
                ItemColumnKey itemColumnKey = new ItemColumnKey(relatedReportItem) {Left = 0, Width = WorksheetColumnWidths.Sum()};
                return GetColumnDataForItem(itemColumnKey);
            }

            return GetColumnDataForItem(new ItemColumnKey(relatedReportItem));
        }

        public ColumnData GetColumnDataForItem(ItemColumnKey itemColumnKey)
        {
            int column = GetColumn(itemColumnKey.Left);
            short colspan = GetColspan(column, itemColumnKey.Width);
            return new ColumnData(column, colspan);
        }

        public RowData GetRowDataForItem(ReportItem item, long alignmentTolerance = VerticalAlignmentTolerance)
        {
            return GetRowDataForItem(new ItemRowKey(item), alignmentTolerance);
        }

        /// <summary>
        /// The row returned is relative to the current section; AdjustCellPosition adds RowOffset
        /// to it.
        /// </summary>
        public RowData GetRowDataForItem(ItemRowKey itemRowKey, long alignmentTolerance = VerticalAlignmentTolerance)
        {
            int row = GetRow(itemRowKey.Top);
            short rowspan = GetRowspan(row, itemRowKey.Height, alignmentTolerance);
            return new RowData(row, rowspan);
        }

        public WorksheetCell CurrentCell
        {
            get
            {
                // If the cached cell heads a merged region that matches Row..LastRow and
                // Column..LastColumn exactly, it is returned again without moving or merging.
                if (_currentCell != null)
                {
                    WorksheetMergedCellsRegion mcr = this._currentCell.AssociatedMergedCellsRegion;
                    if (mcr != null && !(mcr.FirstRow != Row || mcr.LastRow != LastRow || mcr.FirstColumn != Column || mcr.LastColumn != LastColumn))
                    {
                        return _currentCell;
                    }
                }

                // Only Row advances here, never Column. It moves down until the spanned rectangle
                // overlaps no merged region and its top-left cell holds no value.
                while (_excelDocument.ActiveWorksheet.MergedCellsRegions.IsOverlappingWithMergedRegion(Row, Column, LastRow, LastColumn) 
                    || _excelDocument.ActiveWorksheet.Rows[Row].Cells[Column].Value != null) // this cell has already been assigned something
                {
                    Row++;
                }

                // A region is merged only when a span exceeds one. The cell found becomes the
                // cache for the next read.
                if (ColumnSpan > 1 || RowSpan > 1)
                    _excelDocument.ActiveWorksheet.MergedCellsRegions.Add(Row, Column, LastRow, LastColumn);

                _currentCell = _excelDocument.ActiveWorksheet.Rows[Row].Cells[Column];
                return _currentCell;
            }
        }

        public void AdjustCellPosition(ReportItem item)
        {
            // Table record fields are placed from the table grids kept in the ExcelDocument. Other
            // items use their own position and size, and their section-relative row is shifted by
            // RowOffset.
            TableRecordField trf = item as TableRecordField;
            if (trf != null)
            {
                this.AdjustCellPosition(trf);
            }
            else
            {
                RowData rowPosition = GetRowDataForItem(item);
                Row = rowPosition.Row + RowOffset;
                RowSpan = rowPosition.RowSpan;

                ColumnData columnPosition = GetColumnDataForItem(item);
                Column = columnPosition.Column;
                ColumnSpan = columnPosition.ColumnSpan;
            }
        }

        public void UnmergeRegion()
        {
            // Reads _currentCell, so CurrentCell must have been read first. It removes the merged
            // region that cell belongs to, if there is one.
            WorksheetMergedCellsRegion mcr = _currentCell.AssociatedMergedCellsRegion;
            if (mcr != null)
            {
                _excelDocument.ActiveWorksheet.MergedCellsRegions.Remove(mcr);
            }
        }

        #region Private methods

        /// <summary>
        /// TableColumnSpans and TableRowSpans hold running totals in the form returned by
        /// CalculateColspansForTable and CalculateRowspansForTable. The start is the total just
        /// before the field's index. The loop adds per-index differences, which sum to the total at
        /// the last spanned index minus the total before the first. Example: spans [2, 3, 6] with
        /// field Column 1 and ColumnSpan 2 give Column FirstTableColumn + 2 and ColumnSpan 6 - 2 =
        /// 4. A zero result becomes 1, so the cell covers at least itself.
        /// </summary>
        private void AdjustCellPosition(TableRecordField field)
        {
            Column = _excelDocument.FirstTableColumn + (field.Column > 0 && _excelDocument.TableColumnSpans != null ? _excelDocument.TableColumnSpans[field.Column - 1] : 0);
            ColumnSpan = 0;
            for (int i = field.ColumnSpan - 1; i >= 0; i--)
            {
                if (_excelDocument.TableColumnSpans != null)
                {
                    int prevSpan = field.Column + i - 1 >= 0 ? _excelDocument.TableColumnSpans[field.Column + i - 1] : 0;
                    ColumnSpan += (short)(_excelDocument.TableColumnSpans[field.Column + i] - prevSpan);
                }
            }

            if (ColumnSpan == 0)
                ColumnSpan = 1;

            Row = _excelDocument.FirstTableRow + (field.Row > 0 && _excelDocument.TableRowSpans != null ? _excelDocument.TableRowSpans[field.Row - 1] : 0);
            RowSpan = 0;
            for (int i = field.RowSpan - 1; i >= 0; i--)
            {
                if (_excelDocument.TableRowSpans != null)
                {
                    int prevSpan = field.Row + i - 1 >= 0 ? _excelDocument.TableRowSpans[field.Row +i - 1] : 0;
                    RowSpan += (short)(_excelDocument.TableRowSpans[field.Row +i] - prevSpan);
                }
            }

            if (RowSpan == 0)
                RowSpan = 1;
        }

        /// <summary>
        /// Walks column boundaries from the left until the item's left edge lies within tolerance
        /// of one. Example: widths [1000, 2000, 1500] and left 3050 pass boundaries 0 and 1000; at
        /// 3000 the gap is 50 ≤ 120, giving column 2. A left edge beyond every column returns the
        /// column count.
        /// </summary>
        private int GetColumn(long itemLeft)
        {
            var column = 0;
            long alignmentDifference = 0;
            do
            {
                if ((itemLeft - alignmentDifference) <= HorizontalAlignmentTolerance)
                    break;

                alignmentDifference += WorksheetColumnWidths[column];
                column++;
            } while (column < WorksheetColumnWidths.Count);
            return column;
        }

        /// <summary>
        /// Each entry is the running total of worksheet columns covered by the table columns so
        /// far. A table column with no cells adds 0. Each width is measured from the worksheet
        /// column where that table column begins. Example: per-column spans of 2, 1 and 3 give [2,
        /// 3, 6].
        /// </summary>
        public IList<int> CalculateColspansForTable(int firstTableColumn, Table table)
        {
            var relatedTable = table.RelatedTable;

            var columns = relatedTable.Columns;
            var colSpans = new List<int>(columns.Count);

            var mergedSum = 0;
            foreach (var column in columns)
            {
                var width = (long)column.Width.InTwips;
                var cells = relatedTable.Cells.Where(c => Cell.GetColumn(c) == column.ColumnNumber);
                var spansTo = cells.Any() ? GetColspan(firstTableColumn + mergedSum, width) : 0;

                mergedSum += spansTo;
                colSpans.Add(mergedSum);
            }

            return colSpans;
        }

        public IList<int> CalculateRowspansForTable(int firstTableRow, Table table)
        {
            // Removing RowOffset turns a worksheet row back into an index into the current
            // section's RowHeights.
            firstTableRow -= RowOffset;
            var records = table.Records;
            var rowsSpans = new List<int>(records.Count);

            int sum = 0;
            foreach (var record in records)
            {
                var height = (long)Measure.ConvertTo(record.HeightInPt, Unit.Point, Unit.Twip);
                // A tolerance of 0 makes record edges match row boundaries exactly, which fits
                // RowsManager using no tolerance inside tables.
                sum += GetRowspan(firstTableRow + sum, height, 0);
                rowsSpans.Add(sum);
            }

            return rowsSpans;
        }

        /// <summary>
        /// Counts columns from the given column until their summed width reaches the item width
        /// within tolerance. The body runs at least once, and the loop stops at the last worksheet
        /// column, so a wider item is capped there. A width within tolerance gives 0, which
        /// LastColumn treats as one column. Example: column 1 with widths [1000, 2000, 1500] and
        /// width 2100: after adding 2000 the remainder is 100 ≤ 120, giving 1.
        /// </summary>
        private short GetColspan(int column, long itemWidth)
        {
            short colspan = 0;
            Func<short, long> getNextColumnWidth = cs => column + cs < WorksheetColumnWidths.Count ? WorksheetColumnWidths[column + cs] : long.MaxValue;
            long alignmentDifference = 0;
            do
            {
                if ((itemWidth - alignmentDifference) <= HorizontalAlignmentTolerance)
                    break;

                alignmentDifference += getNextColumnWidth(colspan);
                colspan++;
            } while (column + colspan < WorksheetColumnWidths.Count);
            return colspan;
        }

        /// <summary>
        /// Uses the same walk as GetColumn, over the section's row heights and with the vertical
        /// tolerance. A top below every row returns the row count.
        /// </summary>
        private int GetRow(long itemTop)
        {
            var row = 0;
            long alignmentDifference = 0;
            do
            {
                if ((itemTop - alignmentDifference) <= VerticalAlignmentTolerance)
                    break;

                alignmentDifference += (row < RowHeights.Count) ? RowHeights[row] : 0;
                row++;
            } while (row < RowHeights.Count);
            return row;
        }

        /// <summary>
        /// Counts rows the same way GetColspan counts columns, but with a tolerance the caller can
        /// set to 0 for exact table records. It returns 0 when the height is within tolerance.
        /// </summary>
        private short GetRowspan(int row, long itemHeight, long alignmentTolerance = VerticalAlignmentTolerance)
        {
            short rowspan = 0;
            Func<short, long> getNextRowHeight = rs => row + rs < RowHeights.Count ? RowHeights[row + rs] : long.MaxValue;
            long alignmentDifference = 0;
            do
            {
                if ((itemHeight - alignmentDifference) <= alignmentTolerance)
                    break;

                alignmentDifference += (getNextRowHeight(rowspan));
                rowspan++;
            } while (row + rowspan < RowHeights.Count);
            return rowspan;
        }

        /// <summary>
        /// A span of 0 is treated as a single row or column.
        /// </summary>
        private int LastRow { get { return Row + (RowSpan > 0 ? RowSpan - 1 : 0); } }

        private int LastColumn { get { return Column + (ColumnSpan > 0 ? ColumnSpan - 1 : 0); } }

        #endregion

        #endregion
    }
}
