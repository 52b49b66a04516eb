/*
 * Geometry utilities for WPF. They compress a Geometry to GZip bytes by way of its
 * invariant-culture path-markup string and decompress it back, build a polyline or polygon
 * PathGeometry from a list of points, and draw a simple pointed hull outline from a vessel's bow,
 * stern, port and starboard distances. VesselDimensions is a fixed-value implementation of the
 * dimensions interface used by BuildGeometry, with a default of 2 m bow, 4 m stern and 2 m on each
 * side. The static methods share no state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using ElleVo.Common.Units;

namespace ElleVo.Common.GeometrySupport
{
    public static class GeometryHelpers
    {


        public static byte[] CompressGeometry(Geometry geometry)
        {
            // new CultureInfo("") is the invariant culture, so decimals are written with dots and
            // the string parses back with ConvertFromInvariantString.
            string geometryString = geometry.ToString(new CultureInfo(""));

            using (var memoryStream = new MemoryStream())
            
            {
                 using (var gzipStream = new GZipStream(memoryStream, CompressionMode.Compress))
                 {
                     using (var sourceStream = new MemoryStream(Encoding.UTF8.GetBytes(geometryString)))
                     {
                         // The GZip stream must be disposed before ToArray, because only disposal
                         // writes the final compressed block and footer. That is why ToArray is
                         // called outside its using block.
                         sourceStream.CopyTo(gzipStream);
                     }
                 }   
                 return memoryStream.ToArray();              
             }                   
        }

        /// <summary>
        /// Reverses CompressGeometry by unzipping the bytes, decoding them as UTF-8 and parsing the
        /// path markup. Bytes that are not GZip, or markup that does not parse, cause an exception.
        /// </summary>
        public static Geometry DecompressGeometry(byte[] compressed)
        {
            using (var memoryStream = new MemoryStream(compressed))
            {
                using (var gzipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
                {
                    using (var destStream = new MemoryStream())
                    {
                        gzipStream.CopyTo(destStream);
                        var geometricString = Encoding.UTF8.GetString(destStream.ToArray());
                        var converter = new GeometryConverter();
                       
                        return (Geometry)converter.ConvertFromInvariantString(geometricString);
                    }
                }
            }
        }

        #region Interface
        /// <summary>
        /// Distances from a reference point to each end and side of a hull; BuildGeometry reads
        /// them.
        /// </summary>
        public interface IHaveDimensions
        {
            Length DimensionToBow { get; }
            Length DimensionToStern { get; }
            Length DimensionToPort { get; }
            Length DimensionToStbd { get; }

        }
        #endregion

        #region Support Classes
        public class VesselDimensions : IHaveDimensions
        {
            #region Default Value
            /// <summary>
            /// A new instance is created on every access.
            /// </summary>
            public static VesselDimensions Default => new VesselDimensions(
                    Length.FromMetres(2), Length.FromMetres(4), Length.FromMetres(2), Length.FromMetres(2));

            #endregion

            #region Constructors
            public VesselDimensions(Length bow, Length stern, Length port, Length stbd)
            {
                DimensionToBow = bow;
                DimensionToStern = stern;
                DimensionToPort = port;
                DimensionToStbd = stbd;
            }
            #endregion

            #region Interface Properties     
            public Length DimensionToBow { get; }
            public Length DimensionToStern { get; }
            public Length DimensionToPort { get; }
            public Length DimensionToStbd { get; }
            #endregion
        }
        #endregion

        #region Static Helper Methods
        public static Geometry CreateGeometry(IList<Point> points, bool isStroked = true, bool isFilled = false, bool isClosed = false)
        {
            // Fewer than two points cannot form a segment, so the shared empty geometry is
            // returned. A null list throws on the Count access.
            if (points.Count < 2)
                return Geometry.Empty;

            PathFigure geometry = new PathFigure
            {
                IsClosed = isClosed,
                IsFilled = isFilled
            };

            geometry.StartPoint = points[0];

            for (int i = 1; i < points.Count; i++)
            {
                // The isStroked setting applies to every segment, and isClosed adds a closing edge
                // back to the start point.
                geometry.Segments.Add(new LineSegment(points[i], isStroked));
            }

            var path = new PathGeometry
            {
                Figures = { geometry }
            };

            return path;

        }

        /// <summary>
        /// Coordinates have their origin at the reference point, with x toward starboard and y
        /// toward the bow, all scaled by sf.
        /// </summary>
        public static Geometry BuildGeometry(IHaveDimensions dimensions, double sf = 1.0)
        {

            // Offsets to the metres of boat
            double botOffset = dimensions.DimensionToBow.Projected2DValue * sf;
            double sternOffset = dimensions.DimensionToStern.Projected2DValue * sf;
            double portBeam = dimensions.DimensionToPort.Projected2DValue * sf;
            double sbdBeam = dimensions.DimensionToStbd.Projected2DValue * sf;

            double length = botOffset + sternOffset; // Length of the boat
            double width = portBeam + sbdBeam; // total width of the boat

            Point leftTransom = new Point(-portBeam, -sternOffset);
            Point rightTransom = new Point(sbdBeam, -sternOffset);

            // The sides run straight for 80% of the length from the transom and then taper to the
            // bow. Example: bow 2, stern 4, port 2 and stbd 2 put the shoulders at y = 0.8×6 − 4 =
            // 0.8.
            Point leftShoulder = new Point(-portBeam, length * 0.80 - sternOffset);
            Point rightShoulder = new Point(sbdBeam, length * 0.80 - sternOffset);
            // The bow point sits at the middle of the beam: with port 2 and stbd 2, x = 4/2 − 2 =
            // 0; with port 1 and stbd 3, x = 1.
            Point bow = new Point((width / 2.0) - portBeam, botOffset);

            GeometryGroup geometryGroup = new GeometryGroup
            {
                Children =
                {
                    new LineGeometry(leftTransom, leftShoulder),
                    new LineGeometry(leftShoulder, bow),
                    new LineGeometry(bow, rightShoulder),
                    new LineGeometry(rightShoulder, rightTransom),
                    new LineGeometry(rightTransom, leftTransom)
                }
            };
            // Freezing makes the group read-only and usable from any thread, so its line children
            // cannot be changed afterwards.
            geometryGroup.Freeze();
            return geometryGroup;
        }

        #endregion
    }
}
