/*
 * Converts PositionOrigin anchors to CAD attachment points, mirrors anchors left to right, and
 * places text along a segment. GetTextPositionOnLine uses Mirror: when the line's angle falls in
 * the half-turn opposite the window rotation, it turns the text by 180 degrees and mirrors the
 * anchor.
 */
using System;
using System.Windows;
using ElleVo.Common.Cad;
using ElleVo.Common.Helpers;

namespace ElleVo.Maps
{
    internal static class TextPositionExtensions
    {
        /// <summary>
        /// Each of the nine anchors has a counterpart; any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static AttachmentPoint ToAttachmentPoint(this PositionOrigin value)
        {
            switch (value)
            {
                case PositionOrigin.TopLeft:
                    return AttachmentPoint.TopLeft;
                case PositionOrigin.TopCenter:
                    return AttachmentPoint.TopCenter;
                case PositionOrigin.TopRight:
                    return AttachmentPoint.TopRight;
                case PositionOrigin.Center:
                    return AttachmentPoint.MiddleCenter;
                case PositionOrigin.CenterRight:
                    return AttachmentPoint.MiddleRight;
                case PositionOrigin.CenterLeft:
                    return AttachmentPoint.MiddleLeft;
                case PositionOrigin.BottomLeft:
                    return AttachmentPoint.BottomLeft;
                case PositionOrigin.BottomCenter:
                    return AttachmentPoint.BottomCenter;
                case PositionOrigin.BottomRight:
                    return AttachmentPoint.BottomRight;
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }


        /// <summary>
        /// Swaps left and right only; TopCenter, Center and BottomCenter come back unchanged.
        /// </summary>
        public static PositionOrigin Mirror(this PositionOrigin origin)
        {
            switch (origin)
            {
                    case PositionOrigin.TopLeft:
                    return PositionOrigin.TopRight;
                    case PositionOrigin.TopRight:
                    return PositionOrigin.TopLeft;
                case PositionOrigin.CenterRight:
                    return PositionOrigin.CenterLeft;
                case PositionOrigin.CenterLeft:
                    return PositionOrigin.CenterRight;
                case PositionOrigin.BottomLeft:
                    return PositionOrigin.BottomRight;
                case PositionOrigin.BottomRight:
                    return PositionOrigin.BottomLeft;
            }
            return origin;
        }

        public static LineTextPosition GetTextPositionOnLine(this Point sol, Point eol,
            double textPositionOnLine, PositionOrigin positionOrigin, double windowRotation = 0)
        {
            // Clamp(0, 1) keeps the point on the segment, where 0 gives sol and 1 gives eol.
            textPositionOnLine = textPositionOnLine.Clamp(0, 1);
            var delta = Point.Subtract(eol, sol);
            var rotationAngle =
                Vector.AngleBetween(Vector2DExtensions.XAxis, delta);
            // Raising the angle to at least windowRotation turns the next test into one range
            // check: with windowRotation 0, -45 becomes 315.
            if (rotationAngle < windowRotation)
                rotationAngle += 360;
            // Angles strictly between windowRotation+90 and windowRotation+270 are flipped, so 200
            // becomes 20 and TopLeft becomes TopRight; exactly 90 or 270 is left as is.
            if (rotationAngle > windowRotation + 90 && rotationAngle < windowRotation + 270)
            {
                rotationAngle -= 180;
                positionOrigin = positionOrigin.Mirror();
            }
            // The origin is sol plus the fraction of the line vector: sol (0,0), eol (10,0) and
            // 0.25 give (2.5, 0).
            return new LineTextPosition
            {
                Origin = sol + delta * textPositionOnLine,
                Rotation = rotationAngle,
                Alignment = positionOrigin
            };
        }
    }
}
