/*
 * Converts CAD text placement values into the map's PositionOrigin. Both methods return one of the
 * same nine origins: the corners, the edge midpoints or the centre. The middle row is named
 * "Center" where the CAD side says "Middle".
 */
using System.Windows;
using ElleVo.Geodetics;
using ElleVo.Common.Cad;

namespace ElleVo.Maps
{
    public static class Extensions
    {
        public static PositionOrigin MapAttachmentPoint(this AttachmentPoint ap)
        {
            return ap switch
            {
                AttachmentPoint.TopLeft => PositionOrigin.TopLeft,
                AttachmentPoint.TopCenter => PositionOrigin.TopCenter,
                AttachmentPoint.TopRight => PositionOrigin.TopRight,
                AttachmentPoint.MiddleLeft => PositionOrigin.CenterLeft,
                AttachmentPoint.MiddleCenter => PositionOrigin.Center,
                AttachmentPoint.MiddleRight => PositionOrigin.CenterRight,
                AttachmentPoint.BottomLeft => PositionOrigin.BottomLeft,
                AttachmentPoint.BottomCenter => PositionOrigin.BottomCenter,
                AttachmentPoint.BottomRight => PositionOrigin.BottomRight,
                _ => PositionOrigin.TopLeft,
            };
        }

        /// <summary>
        /// Picks the column from the horizontal alignment and the row from the vertical one. For
        /// example, Right with Middle gives CenterRight.
        /// </summary>
        public static PositionOrigin MapAlignment(this TextAlignment textAlignment, VerticalAlignment verticalAlignment)
        {
            switch (textAlignment)
            {
                case TextAlignment.Left:
                    // In all three columns, any vertical value other than Top or Middle selects
                    // the bottom row.
                    switch (verticalAlignment)
                    {
                        case VerticalAlignment.Top:
                            return PositionOrigin.TopLeft;
                        case VerticalAlignment.Middle:
                            return PositionOrigin.CenterLeft;
                        default: // Bottom
                            return PositionOrigin.BottomLeft;
                    }
                case TextAlignment.Right:
                    switch (verticalAlignment)
                    {
                        case VerticalAlignment.Top:
                            return PositionOrigin.TopRight;
                        case VerticalAlignment.Middle:
                            return PositionOrigin.CenterRight;
                        default: // Bottom
                            return PositionOrigin.BottomRight;
                    }
                // Every horizontal value other than Left and Right lands in the centre column.
                default: // Center
                    switch (verticalAlignment)
                    {
                        case VerticalAlignment.Top:
                            return PositionOrigin.TopCenter;
                        case VerticalAlignment.Middle:
                            return PositionOrigin.Center;
                        default: // Bottom
                            return PositionOrigin.BottomCenter;
                    }
            }
        }
    }
}
