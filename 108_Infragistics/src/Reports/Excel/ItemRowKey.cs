/*
 * Holds a report item's vertical placement as a value: its runtime type, plus its top and height
 * converted from points to twips and truncated to long. Two keys are equal only when the type, top
 * and height all match. GetHashCode mixes the same three fields, so equal keys hash alike.
 * RowsManager and LayoutManager build these keys and may overwrite Top and Height afterwards, as
 * they do for table cells.
 */
using System;

namespace Infragistics.Reports.Excel
{
    internal class ItemRowKey
    {
        public ItemRowKey(Instance.ReportItem item)
        {
            ItemType = item.GetType();
            Top = (long)Measure.ConvertTo(item.PositionYInPt, Unit.Point, Unit.Twip);
            Height = (long)Measure.ConvertTo(item.HeightInPt, Unit.Point, Unit.Twip);
        }

        internal Type ItemType { get; set;}

        internal long Top { get; set; }

        internal long Height { get; set; }

        #region "Generated code"

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;

            // The exact type is required, so an instance of a derived class never equals an
            // ItemRowKey.
            if (obj.GetType() != typeof(ItemRowKey)) return false;

            return Equals((ItemRowKey)obj);
        }

        public bool Equals(ItemRowKey other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;

            return Equals(other.ItemType, ItemType) && other.Top == Top && other.Height == Height;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int result = (ItemType != null ? ItemType.GetHashCode() : 0);
                result = (result * 397) ^ Top.GetHashCode();
                result = (result * 397) ^ Height.GetHashCode();
                return result;
            }
        }

        #endregion
    }
}
