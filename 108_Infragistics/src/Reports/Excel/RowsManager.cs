/*
 * Builds the twip row heights one report section needs on the worksheet, so that each item's top
 * and bottom fall on row boundaries. GenerateHeights drives it through the parameterless
 * VisitEnter. That method first trims and clips tables, then clips items to the section and pushes
 * overlapping ones apart, and only then visits the section so each item reaches AddNewItem.
 * AddNewItem slices existing rows at the item's edges or appends rows below them, using the
 * vertical tolerance outside tables and none inside. The finished heights are written to worksheet
 * rows starting at the section's row offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Infragistics.Documents.Excel;
using Infragistics.Reports.Instance;

namespace Infragistics.Reports.Excel
{
    internal class RowsManager : ReportItemVisitorBase
    {
        /// <summary>
        /// GenerateHeights splits any row taller than this many twips into several rows.
        /// </summary>
        private const int MaxRowHeight = 8180;

        private readonly List<long> _rowHeights;

        private readonly long _horizontalAlignmentToleranceInPoints;
        private readonly long _verticalAlignmentTolerance;

        private readonly Section _section;

        private readonly int _rowOffset;

        /// <summary>
        /// These fields are set only between entering and leaving a table. They hold the table's
        /// top and each record's height in twips, which are used to place its record fields.
        /// </summary>
        private bool _inTable;
        private long[] _tableRows;
        private long _tableTop;

        internal List<long> RowHeights { get { return _rowHeights; } }

        internal RowsManager(int rowOffset, long horizontalAlignmentTolerance, long verticalVerticalAlignmentTolerance)
        {
            _rowOffset = rowOffset;
            // The horizontal tolerance is converted to points because ResolveOverlappings compares
            // it with positions in points. The vertical tolerance stays in twips for AddNewItem.
            _horizontalAlignmentToleranceInPoints = (long) Measure.ConvertTo(horizontalAlignmentTolerance, Unit.Twip, Unit.Point);
            _verticalAlignmentTolerance = verticalVerticalAlignmentTolerance;
            _rowHeights = new List<long>();
        }

        internal RowsManager(Section section, int rowOffset, long horizontalAlignmentTolerance, long verticalAlignmentTolerance) :
            this(rowOffset, horizontalAlignmentTolerance, verticalAlignmentTolerance)
        {
            _section = section;
        }

        public override void VisitEnter(Table table)
        {
            DataContract.NotNull(table, "table");

            // The table adds its own extent before _inTable is set, so its outer edges use the
            // normal vertical tolerance.
            AddNewItem(table);
            _inTable = true;
            _tableTop = (long)Measure.ConvertTo(table.PositionYInPt, Unit.Point, Unit.Twip);
            _tableRows = table.Records.Select(tr => (long)Measure.ConvertTo(tr.HeightInPt, Unit.Point, Unit.Twip)).ToArray();
        }

        public override void VisitLeave(Table table)
        {
            this._inTable = false;
            _tableRows = null;
            _tableTop = 0;
        }

        public override void VisitEnter(Fragment fragment)
        {
            AddNewItem(fragment);
        }

        public override void VisitEnter(Section section)
        {
            DataContract.NotNull(section, "section");

            // The section item is pinned to top 0 and given SafeHeight as its height.
            // ProcessTables and ResolveOverlappings may already have changed SafeHeight.
            section.PositionYInPt = 0;
            section.HeightInPt = Measure.ConvertTo(section.SafeHeight, Unit.Pixel, Unit.Point);

            AddNewItem(section);
        }

        public override void VisitEnter(TableRecordField tableRecordField)
        {
            AddNewItem(tableRecordField);
        }

        public override void VisitLeave(Label label)
        {
            // Inside a table, rows come only from its record fields, so labels, charts and images
            // there add nothing.
            if (_inTable)
                return;

            AddNewItem(label);
        }

        public override void VisitLeave(Chart chart)
        {
            if (_inTable)
                return;

            AddNewItem(chart);
        }

        public override void VisitLeave(Image image)
        {
            if (_inTable)
                return;

            AddNewItem(image);
        }

        /// <summary>
        /// Tables and overlaps are adjusted in place before the visit, so AddNewItem sees final
        /// positions and heights. This needs the section given to the four-argument constructor.
        /// </summary>
        public override void VisitEnter()
        {
            ProcessTables();
            ResolveOverlappings();
            VisitedBase visitor = new VisitedBase(this);
            visitor.Accept(_section);
        }

        /// <summary>
        /// A row over MaxRowHeight gets MaxRowHeight inserted before it and is reduced by that
        /// amount. Since the loop rereads the count, the remainder is checked again on the next
        /// pass. Example: 20000 becomes 8180, 8180 and 3640. The split rows stay in RowHeights,
        /// which LayoutManager reads as the same list.
        /// </summary>
        internal void GenerateHeights(WorksheetRowCollection rows)
        {
            VisitEnter();
            int i = 0;
            for (int j = 0; j < this.RowHeights.Count; j++)
            {
                var height = this.RowHeights[j];
                if (height > MaxRowHeight) // workaround macro limit
                {
                    this.RowHeights.Insert(j, MaxRowHeight);
                    this.RowHeights[j + 1] = this.RowHeights[j + 1] - MaxRowHeight;
                    height = MaxRowHeight;
                }

                rows[i + _rowOffset].Height = (int)height;
                i++;
            }
        }

        #region Private methods 
        
        /// <summary>
        /// Orders items top to bottom, then left to right.
        /// </summary>
        private static int OriginComparison(ReportItem item1, ReportItem item2)
        {
            if (item1.PositionYInPt > item2.PositionYInPt)
                return 1;

            if (item1.PositionYInPt < item2.PositionYInPt)
                return -1;

            if (item1.PositionXInPt > item2.PositionXInPt)
                return 1;

            if (item1.PositionXInPt < item2.PositionXInPt)
                return -1;

            return 0;
        }

        private static long FastAbs(long value)
        {
            return value < 0 ? -value : value;
        }

        private static bool CannotGrow(Section section)
        {
            return !section.RelatedSection.CanGrow;
        }

        private void ProcessTables()
        {
            // Items are copied to a list first because a table clipped down to no records is
            // removed from _section.Items inside the loop. Clipping happens only when the related
            // section cannot grow.
            foreach (var item in _section.Items.Where(item => item is Table).ToList())
            {
                var table = (Table)item;
                AdjustTableHeight(table);

                if (CannotGrow(_section))
                {
                    ClipTable(table);
                    if (table.Records.Count == 0)
                        _section.Items.Remove(table);
                }
            }
        }

        /// <summary>
        /// Removes the border and grid line thickness from the table height. It then removes the
        /// remaining difference from the sum of record heights, each truncated to twips, so the
        /// table height equals its records' total. Example: a table of 2008 twips over records
        /// summing to 1950 twips loses the 58-twip difference. For a split table, the section's
        /// HeightInPt and its pixel SafeHeight shrink by the same amounts.
        /// </summary>
        private void AdjustTableHeight(Table table)
        {
            table.HeightInPt -= table.RelatedTable.BorderThickness.Top.InPoints; // adjust header size
            table.HeightInPt -= table.RelatedTable.BorderThickness.Bottom.InPoints; // adjust footer size
            table.HeightInPt -= table.GridLinesThickness.InPoints; // adjust grid lines size

            long tableSum = table.Records.Sum(tr => (long)Measure.ConvertTo(tr.HeightInPt, Unit.Point, Unit.Twip)); // calculate records size

            double sizeDiff = Measure.ConvertTo((long)Measure.ConvertTo(table.HeightInPt, Unit.Point, Unit.Twip) - tableSum, Unit.Twip, Unit.Point);
            table.HeightInPt -= sizeDiff; // adjust for 20th of a point

            if (table.SplittedItem)
            {
                _section.HeightInPt -= table.RelatedTable.BorderThickness.Top.InPoints;
                _section.HeightInPt -= table.RelatedTable.BorderThickness.Bottom.InPoints;
                _section.HeightInPt -= table.GridLinesThickness.InPoints;
                _section.HeightInPt -= sizeDiff;
                _section.SafeHeight -= table.RelatedTable.BorderThickness.Top.InPixels;
                _section.SafeHeight -= table.RelatedTable.BorderThickness.Bottom.InPixels;
                _section.SafeHeight -= table.GridLinesThickness.InPixels;
                _section.SafeHeight -= Measure.ConvertTo(sizeDiff, Unit.Point, Unit.Pixel);
            }
        }

        private void ClipTable(Table table)
        {
            // colisionSize is how far the table's bottom passes the section's bottom. A single
            // record absorbs all of it. Otherwise whole records are removed from the end until the
            // remainder is smaller than one record, which is shortened before the method returns.
            // Example: a 100pt section and a table at 80 with height 40 and records [15, 10, 10]
            // overflow by 20. The last 10 goes, leaving 10, which is not more than the next 10, so
            // that record goes too. That leaves [15] and a table height of 20.
            double colisionSize = table.PositionYInPt + table.HeightInPt - _section.HeightInPt;
            if (colisionSize > 0)
            {
                if (table.Records.Count > 0)
                {
                    if (table.Records.Count == 1)
                    {
                        table.Records[0].HeightInPt -= colisionSize;
                        table.HeightInPt -= colisionSize;
                    }
                    else
                    {
                        var records = table.Records.Count - 1;
                        while (colisionSize > 0 && table.Records.Count > 0)
                        {
                            var record = table.Records[records];
                            if (record.HeightInPt > colisionSize)
                            {
                                record.HeightInPt -= colisionSize;
                                return;
                            }
                            colisionSize -= record.HeightInPt;
                            table.HeightInPt -= record.HeightInPt;
                            table.Records.RemoveAt(records);
                            records--;
                        }
                    }
                }
            }
        }

        private void ResolveOverlappings()
        {
            // Horizontal lines take no part. The rest are sorted top-left first, so each item is
            // compared only with items that come after it.
            var items = _section.Items.Where(item => !(item is HorizontalLine)).ToList();
            items.Sort(OriginComparison);
            for (int i = 0; i < items.Count; i++)
            {
                var item1 = items[i];

                // If item1 is above  the section itself clip the item up to the top ( bug 34022)
                if (item1.PositionYInPt < 0 )
                {
                    item1.PositionYInPt = 0;
                }

                //Clip the item at the bottom of the section unless it is a picture or a chart ( bug 34022)
                double diff = (item1.PositionYInPt + item1.HeightInPt) - Measure.ConvertTo(_section.SafeHeight, Unit.Pixel, Unit.Point);
                bool isLabel = item1 is Label;
                bool isPictureOrChart = item1 is Image || item1 is Chart;
                // Images and charts are not cut at the section bottom. Every other item is
                // shortened so it ends at SafeHeight.
                if (!isPictureOrChart && diff > 0)
                {
                    item1.HeightInPt -= diff;
                }

                //Check if we need to push other items down if we have overlapping items
                for (int k = i + 1; k < items.Count; k++)
                {
                    var item2 = items[k];
                    bool isLabel2 = item2 is Label;
                    bool isPictureOrChart2 = item2 is Image || item2 is Chart;
                    // Item2 counts as overlapping when its vertical range touches item1's.
                    // Horizontally, it must start no later than the tolerance before item1's right
                    // edge and end no earlier than the tolerance after item1's left edge.
                    if (item2.PositionXInPt > item1.PositionXInPt + item1.WidthInPt - _horizontalAlignmentToleranceInPoints) continue;
                    if (item2.PositionXInPt + item2.WidthInPt < item1.PositionXInPt + _horizontalAlignmentToleranceInPoints) continue;
                    if (item2.PositionYInPt > item1.PositionYInPt + item1.HeightInPt) continue;
                    if (item2.PositionYInPt + item2.HeightInPt < item1.PositionYInPt) continue;

                    // When either item is an image or chart, both are marked for conversion to
                    // shapes and keep their positions.
                    if ((isPictureOrChart && isLabel2) || (isLabel && isPictureOrChart2) || isPictureOrChart || isPictureOrChart2)
                    {
                        ConvertToShape.SetConvert(item1, true);
                        ConvertToShape.SetConvert(item2, true);
                    }
                    else
                    {
                        // The shift is item1's bottom minus item2's top, which the overlap checks
                        // keep from being negative. Later items whose top was at or below item2's
                        // original top move by the same amount, and the section and its SafeHeight
                        // grow to match. Example: item1 at 10 with height 30 and item2 at 25 give
                        // a shift of 15, moving item2 to 40.
                        double shift = item1.PositionYInPt + item1.HeightInPt - item2.PositionYInPt;
                        for (int j = k + 1; j < items.Count; j++)
                        {
                            var item = items[j];
                            if (item.PositionYInPt >= item2.PositionYInPt) // preserve relative positions of items originaly below item2
                                item.PositionYInPt += shift;
                        }

                        item2.PositionYInPt += shift;
                        _section.HeightInPt += shift;
                        _section.SafeHeight += Measure.ConvertTo(shift, Unit.Point, Unit.Pixel);
                    }
                }
            }
        }

        private void AddNewItem(ReportItem item)
        {
            // Items with a negative position add no rows.
            if (item.PositionXInPt < 0 || item.PositionYInPt < 0)
                return;

            ItemRowKey itemRowKey = new ItemRowKey(item);
            if (this._inTable)
            {
                itemRowKey = GetCellItemData(item);
            }

            // The first item seeds the list. A later item either slices the row containing its top
            // and then slices or extends at its bottom, or, when it starts below every row,
            // appends a gap row and a row of its own height. Example: rows [500, 300] and a top of
            // 1000 append 200 and the item's height.
            if (_rowHeights.Count == 0)
            {
                InitializeLayout(itemRowKey);
                return;
            }

            long positionDifference = 0;
            long heightDifference = 0;
            long totalHeight = 0;
            int index = 0;
            int rowspan = 0;
            bool slice = false;

            if (this.FindInitialRow(itemRowKey, ref positionDifference, ref index, ref slice))
            {
                if (slice)
                {
                    // Splitting leaves the item's top on the boundary before the new row, so the
                    // item starts at index + 1.
                    SliceAt(index, positionDifference);
                    index = index + 1;
                }

                if (!FindFinalRow(itemRowKey, ref heightDifference, index, ref slice, ref rowspan, ref totalHeight))
                {
                    // The rows ran out before the item's bottom, so the part below them is
                    // appended. Example: rows from index summing to 200 for an item 400 high
                    // append 200.
                    _rowHeights.Add(itemRowKey.Height - FastAbs(totalHeight));
                }
                else
                {
                    if (slice)
                    {
                        // The last spanned row is split so that its first part ends at the item's
                        // bottom.
                        SliceAt(index + rowspan - 1, heightDifference);
                    }
                }
            }
            else
            {
                // new rows to end
                _rowHeights.Add(FastAbs(positionDifference));
                _rowHeights.Add(itemRowKey.Height);
            }
        }

        /// <summary>
        /// A record field is placed by the table's records rather than by its own position. Top is
        /// the table top plus the records above the field's row, and height is the sum of the
        /// records it spans. Example: table top 1000, records [200, 300, 250], Row 1 and RowSpan 2
        /// give top 1200 and height 550.
        /// </summary>
        private ItemRowKey GetCellItemData(ReportItem item)
        {
            var trf = (TableRecordField)item;
            var row = trf.Row;
            var rowspan = trf.RowSpan;
            long top = _tableTop;
            long height = 0;

            for (int i = 0; i <= row + rowspan - 1; i++)
            {
                if (i < row)
                {
                    top += _tableRows[i];
                }
                else
                {
                    height += _tableRows[i];
                }
            }

            ItemRowKey itemRowKey = new ItemRowKey(item)
                                        {
                                            Top = top,
                                            Height = height
                                        };
            return itemRowKey;
        }

        private void InitializeLayout(ItemRowKey itemRowKey)
        {
            // A gap row is added only when the first item starts beyond the tolerance. Example:
            // top 500 and height 300 give [500, 300]; top 40 gives [300].
            if (itemRowKey.Top > _verticalAlignmentTolerance)
                _rowHeights.Add(itemRowKey.Top);
            _rowHeights.Add(itemRowKey.Height);
        }

        /// <summary>
        /// Walks the rows, keeping the top of each in hSum; positionDifference is the row's bottom
        /// minus the item's top. A row ending more than the tolerance above the top is passed. A
        /// row ending within tolerance of it puts the item in the next row. A row ending further
        /// below contains the top and needs a slice, unless the top equals the row's start exactly.
        /// Example: rows [500, 300] and top 600 give -100, then 200, so row 1 is sliced into [500,
        /// 100, 200].
        /// </summary>
        private bool FindInitialRow(ItemRowKey itemRowKey, ref long positionDifference, ref int index, ref bool slice)
        {
            long tolerance = _inTable ? 0 : _verticalAlignmentTolerance;
            bool isInInitialRow = false;
            slice = false;

            long hSum = 0;
            // A top within tolerance of 0 snaps to 0, and this changes the key itself.
            if (itemRowKey.Top < tolerance)
                itemRowKey.Top = 0;
            foreach (long rowHeight in _rowHeights)
            {
                positionDifference = hSum + rowHeight - itemRowKey.Top;
                if (positionDifference < tolerance) // hit width alignment tolerance
                {
                    if (-positionDifference > tolerance)
                    {
                        hSum += rowHeight;
                        index++;
                        continue;
                    }
                }
                else if (positionDifference > tolerance) // initial row located
                {
                    isInInitialRow = true;
                    if (positionDifference == rowHeight)
                    {
                        break;
                    }
                    
                    slice = true;
                    break;
                }
                isInInitialRow = true;
                index++;
                break;
            }

            return isInInitialRow;
        }

        /// <summary>
        /// Starting at index, adds rows to totalHeight until their sum reaches the item height;
        /// heightDifference is that sum minus the height. Within tolerance the item ends on the
        /// boundary, and above tolerance the last row needs a slice of that size. A false result
        /// means the rows ran out, and totalHeight then holds the height already covered. Example:
        /// rows [500, 100, 200], index 2 and height 100 give 100 &gt; 60, which slices row 2 into
        /// 100 and 100.
        /// </summary>
        private bool FindFinalRow(ItemRowKey itemRowKey, ref long heightDifference, int index, ref bool slice, ref int rowspan, ref long totalHeight)
        {
            long tolerance = _inTable ? 0 : _verticalAlignmentTolerance;
            bool isFound = false;
            slice = false;

            for (int i = index; i < _rowHeights.Count; i++)
            {
                rowspan++;
                long rowHeight = _rowHeights[i];
                heightDifference = (totalHeight + rowHeight) - itemRowKey.Height;

                if (heightDifference < tolerance)
                {
                    if (-heightDifference > tolerance)
                    {
                        totalHeight += rowHeight;
                        continue;
                    }
                }
                else if (heightDifference > tolerance)
                {
                    isFound = true;
                    slice = true;
                    break;
                }
                isFound = true;
                break;
            }

            return isFound;
        }

        private void SliceAt(int index, long newHeight)
        {
            // Keeps rowHeight - newHeight at index and inserts newHeight after it, so the total
            // height is unchanged.
            long rowHeight = _rowHeights[index];
            _rowHeights[index] = rowHeight - newHeight;
            _rowHeights.Insert(index + 1, newHeight);
        }

        #endregion
    }
}
