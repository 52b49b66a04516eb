/*
 * Models the records of the binary shape file. ShapeRecord.FromBinaryReader reads the common head,
 * then ShapeFileReader hands that head to a subclass's static FromBinaryReader, which copies the
 * head fields through the copy constructor and reads the body from the same reader. ToMap returns
 * a new record with each stored point passed through a projection function, leaving the source
 * record untouched. The two polyline types also expose their parts as PolylineEntity objects with
 * Y negated, built lazily.
 */
using ElleVo.Common.Cad;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;

namespace ElleVo.Backgrounds.Readers
{
    /// <summary>
    /// The parameterless constructor is private, so outside code gets a base record only from
    /// FromBinaryReader or by copying an existing one.
    /// </summary>
    public class ShapeRecord
    {
        public int RecordNumber { get; set; }
        public int ContentLength { get; set; }
        public ShapeType Shape { get; set; }
        public Rect Bounds { get; set; }

        /// <summary>
        /// Copies the record number, content length and shape type but not Bounds, so a copy keeps
        /// the default Rect until the caller sets it; PointRecord and PointZRecord never set it.
        /// </summary>
        public ShapeRecord(ShapeRecord record)
        {
            this.RecordNumber = record.RecordNumber;
            this.ContentLength = record.ContentLength;
            this.Shape = record.Shape;
        }

        private ShapeRecord() 
        { 
        }

        /// <summary>
        /// Reads 12 bytes. The record number and content length go through BinaryUtilities.Swap,
        /// and the shape type is read as stored, in initializer order.
        /// </summary>
        public static ShapeRecord FromBinaryReader(System.IO.BinaryReader reader)
        {
            var result =
            new ShapeRecord
            {
                RecordNumber = BinaryUtilities.Swap(reader.ReadInt32()),
                ContentLength = BinaryUtilities.Swap(reader.ReadInt32()),
                Shape = (ShapeType)reader.ReadInt32(),
            };
            return result;
        }

        /// <summary>
        /// Subclasses that can be projected override this, so calling it on a plain ShapeRecord
        /// throws NotSupportedException.
        /// </summary>
        public virtual ShapeRecord ToMap(Func<Point,Point> projectToMap)
        {
            throw new NotSupportedException();
        }

    }


    public class PointRecord : ShapeRecord
    {
        public PointRecord(ShapeRecord record) 
            : base(record)
        {

        }
        public Point Point { get; protected set; }

        /// <summary>
        /// C# evaluates arguments left to right, so the first double becomes X and the second Y; 16
        /// bytes are consumed.
        /// </summary>
        public static new PointRecord FromBinaryReader(ShapeRecord record, System.IO.BinaryReader reader)
        {
            var result =
            new PointRecord(record)
            {
                Point = new Point(reader.ReadDouble(), reader.ReadDouble()),
            };
            return result;
        }

        public override ShapeRecord ToMap(Func<Point, Point> projectToMap)
        {
            PointRecord pr =
            new PointRecord(this)
            {
                Point = projectToMap(this.Point),
            };
            return pr;
        }
    }

    public class PointZRecord : PointRecord
    {
        public PointZRecord(ShapeRecord record)
            : base(record)
        {

        }
        /// <summary>
        /// Reads X, Y and Z, then skips 8 more bytes only when the body after the shape type is 32
        /// bytes. ContentLength 18 gives 18*2-4 = 32, so the extra double is skipped. ContentLength
        /// 14 gives 24, and nothing more is read.
        /// </summary>
        public new static PointZRecord FromBinaryReader(ShapeRecord record, System.IO.BinaryReader reader)
        {
            PointZRecord pointZR = new PointZRecord(record);
            int contentLength = record.ContentLength * 2 - 4;//content length of fixed record
            double x = reader.ReadDouble();
            double y = reader.ReadDouble();
            double z = reader.ReadDouble();
            if (contentLength == 32)
            {
                //read measured detail
                reader.ReadBytes(8);
            }
            pointZR.Point = new Point(x, y);//we do not store the zcoord
            return pointZR;
        }

        public override ShapeRecord ToMap(Func<Point, Point> projectToMap)
        {
            PointZRecord pr =
            new PointZRecord(this)
            {
                Point = projectToMap(this.Point),
            };
            return pr;
        }
    }

    /// <summary>
    /// The polygon body holds a bounding box, part and point counts, the part start indices, then
    /// each point as an X,Y pair of doubles.
    /// </summary>
    public class PolygonRecord : ShapeRecord
    {
        public PolygonRecord(ShapeRecord record) 
            : base(record)
        {

        }

        public IList<IList<Point>> PolylineCollection { get; private set; }

        private static void CheckCounts(System.IO.BinaryReader reader, int numParts, int numPoints)
        {
            // Rejects negative counts and counts whose least possible size exceeds the bytes left:
            // 4 per part index and 16 per point. For example, 7 points with 100 bytes left need
            // 112 and throw. The 4L and 16L force long math, so 200,000,000 points give
            // 3,200,000,000 instead of overflowing int.
            long remaining = reader.BaseStream.Length - reader.BaseStream.Position;
            if (numParts < 0 || numPoints < 0 || numParts * 4L > remaining || numPoints * 16L > remaining)
                throw new System.IO.InvalidDataException("Invalid part or point count in shape record.");
        }

        public static PolygonRecord FromBinaryReader(ShapeRecord record,System.IO.BinaryReader reader)
        {
            PolygonRecord shpPoly = new PolygonRecord(record);
            // Arguments are read left to right, so the four doubles are taken as min X, min Y, max
            // X and max Y.
            var MinPt = new Point(reader.ReadDouble(), reader.ReadDouble());
            var MaxPt = new Point(reader.ReadDouble(), reader.ReadDouble());
            shpPoly.Bounds = new Rect(MinPt, MaxPt);

            int numParts = reader.ReadInt32();//Get numParts
            int numPoints = reader.ReadInt32();//Get numPoints
            CheckCounts(reader, numParts, numPoints);

            int[] partArr = new int[numParts];//Parts index array

            for (int i = 0; i < numParts; i++)
            {
                partArr[i] = reader.ReadInt32();//Get Parts
            }

            List<IList<Point>> polylist = new List<IList<Point>>(numParts);

            // Point is a struct, so each Add stores a copy and reusing pt across iterations leaves
            // earlier entries unchanged.
            Point pt = new Point();

            for (int ipart = 0; ipart < numParts; ipart++)//each part
            {
                // A part runs from its start index to the next part's start, or to numPoints for
                // the last part. For example, starts [0, 3] with 5 points give lengths 3 and 2.
                int startIndex = partArr[ipart]; //Get every part start point index
                int endIndex;
                if (ipart == numParts - 1) //Last parts, the last point index is the length of the array
                    endIndex = numPoints;
                else
                    endIndex = partArr[ipart + 1];
                // This exception leaves the method and is caught in ShapeFileReader.Load, which
                // stops loading.
                if (startIndex < 0 || startIndex > endIndex || endIndex > numPoints)
                    throw new System.IO.InvalidDataException("Invalid part index in shape record.");
                int length = endIndex - startIndex;
                List<Point> polypoints = new List<Point>(length);
                // The first point of each part is read here, and the loop below overwrites it
                // before anything is added. As a result, a part of n points yields at most n - 1
                // stored points.
                pt.X = reader.ReadDouble();
                pt.Y = reader.ReadDouble();
                for (int iPoint = 1; iPoint < length; iPoint++)
                {
                    pt.X = reader.ReadDouble();
                    pt.Y = reader.ReadDouble();

                    // Points with NaN in X or Y are not stored, but their bytes are still
                    // consumed, so the stream stays in step.
                    if (!Double.IsNaN(pt.Y) && !Double.IsNaN(pt.X))
                        polypoints.Add(pt);//each part has a polyline
                }
                // Parts left with fewer than two points are dropped, so PolylineCollection can
                // hold fewer entries than numParts.
                if (polypoints.Count > 1)
                {
                    polylist.Add(polypoints);
                }
            }
            shpPoly.PolylineCollection = polylist;//each record has a geometry with parts and different points
            return shpPoly;
        }

        /// <summary>
        /// Shoelace-style sum over consecutive edges; positive means clockwise in a y-up system.
        /// The closing edge is added only when the X of the first and last points differ (otherwise it adds nothing).
        /// Needs at least one point.
        /// </summary>
        static public bool IsClockwisePolygon(IList<Point> polygon)
        {
            // Example: for (0,0), (0,1), (1,1), (1,0), the edges add 0, 2 and 0, and the closing
            // edge adds (0-1)*(0+0) = 0. The sum of 2 gives true. A single point sums to 0 and
            // gives false.
            double signedArea = 0;

            for (int cnt = 0; cnt < polygon.Count - 1; cnt++)
                signedArea += ((polygon[cnt + 1].X - polygon[cnt].X) * (polygon[cnt + 1].Y + polygon[cnt].Y));

            if (polygon[0].X != polygon[polygon.Count - 1].X)
            {
                signedArea += ((polygon[0].X - polygon[polygon.Count - 1].X) * (polygon[0].Y + polygon[polygon.Count - 1].Y));
            }

            return (signedArea > 0);
        }

        /// <summary>
        /// Only the TopLeft and BottomRight corners of Bounds are projected, and the Rect is
        /// rebuilt from them. Every stored point is projected in order, with no NaN or part-length
        /// filtering at this stage.
        /// </summary>
        public override ShapeRecord ToMap(Func<Point, Point> projectToMap)
        {
            PolygonRecord pr =
            new PolygonRecord(this);
            
            Point topLeft = projectToMap(this.Bounds.TopLeft);
            Point bottomRight = projectToMap(this.Bounds.BottomRight);
            pr.Bounds = new Rect(topLeft, bottomRight);

            List<IList<Point>> list =
            new List<IList<Point>>(this.PolylineCollection.Count);
            foreach (IList<Point> lstPoint in this.PolylineCollection)
            {
                List<Point> pointList = new List<Point>(lstPoint.Count);
                foreach (Point oldPoint in lstPoint)
                {
                    pointList.Add(projectToMap(oldPoint));
                }
                list.Add(pointList);
            }
            pr.PolylineCollection = list;
            return pr;
        }
    }


    /// <summary>
    /// Uses the same body layout as PolygonRecord, but every point of a part is read in the loop
    /// and can be kept.
    /// </summary>
    public class PolyLineRecord : ShapeRecord
    {
        private Lazy<List<PolylineEntity>> lazyPolylineEntities;

        public PolyLineRecord(ShapeRecord record)
            :base(record)
        {
            // The lambda reads PolylineCollection on the first access to PolylineEntities, which
            // FromBinaryReader and ToMap set before returning. Lazy then caches the list. A record
            // built only through this constructor has a null collection and throws there. Null or
            // empty parts are skipped, and each point keeps X and negates Y, so (3, 4) becomes (3,
            // -4).
            lazyPolylineEntities = new Lazy<List<PolylineEntity>>(() =>
            {
                var entities = new List<PolylineEntity>(PolylineCollection.Count);
                foreach (var polyline in PolylineCollection)
                {
                    if (polyline != null && polyline.Any())
                    {
                        var newPolyline = new List<Point>(polyline.Count);
                        foreach (var point in polyline)
                        {
                            newPolyline.Add(new Point(point.X,-point.Y));
                        }
                        entities.Add(new PolylineEntity(newPolyline, false));
                    }
                }
                return entities;
            });
        }

        public IList<IList<Point>> PolylineCollection { get; private set; }
        
        public IEnumerable<PolylineEntity> PolylineEntities { get { return lazyPolylineEntities.Value; } }

        private static void CheckCounts(System.IO.BinaryReader reader, int numParts, int numPoints)
        {
            long remaining = reader.BaseStream.Length - reader.BaseStream.Position;
            if (numParts < 0 || numPoints < 0 || numParts * 4L > remaining || numPoints * 16L > remaining)
                throw new System.IO.InvalidDataException("Invalid part or point count in shape record.");
        }

        public static PolyLineRecord FromBinaryReader(ShapeRecord record, System.IO.BinaryReader reader)
        {
            PolyLineRecord shpPoly = new PolyLineRecord(record);
            var MinPt = new Point(reader.ReadDouble(), reader.ReadDouble());
            var MaxPt = new Point(reader.ReadDouble(), reader.ReadDouble());
            shpPoly.Bounds = new Rect(MinPt, MaxPt);

            int numParts = reader.ReadInt32();//Get numParts
            int numPoints = reader.ReadInt32();//Get numPoints
            CheckCounts(reader, numParts, numPoints);

            int[] partArr = new int[numParts];//Parts index array

            for (int i = 0; i < numParts; i++)
            {
                partArr[i] = reader.ReadInt32();//Get Parts
            }

            List<IList<Point>> polylist = new List<IList<Point>>(numParts);

            Point pt = new Point();

            for (int ipart = 0; ipart < numParts; ipart++)//each part
            {
                int startIndex = partArr[ipart]; //Get every part start point index
                int endIndex; 
                if (ipart == numParts - 1)  //Last parts, the last point index is the length of the array
                    endIndex = numPoints;
                else
                    endIndex = partArr[ipart + 1];
                if (startIndex < 0 || startIndex > endIndex || endIndex > numPoints)
                    throw new System.IO.InvalidDataException("Invalid part index in shape record.");
                int length = endIndex - startIndex;
                List<Point> polypoints = new List<Point>(length);
                // Reading starts at index 0, so all length points of the part are read, and each
                // one without NaN is stored.
                for (int iPoint = 0; iPoint < length; iPoint++)
                {
                    pt.X = reader.ReadDouble();
                    pt.Y = reader.ReadDouble();
                    if (!Double.IsNaN(pt.Y) && !Double.IsNaN(pt.X))
                        polypoints.Add(pt);//each part has a polyline
                }
                if (polypoints.Count > 1)
                {
                    polylist.Add(polypoints);
                }
            }
            shpPoly.PolylineCollection = polylist;//each record has a geometry with parts and different points
            return shpPoly;
        }

        /// <summary>
        /// Builds a fresh record whose own Lazy later derives entities from the projected points
        /// rather than from the source record's.
        /// </summary>
        public override ShapeRecord ToMap(Func<Point, Point> projectToMap)
        {
            PolyLineRecord pr =
            new PolyLineRecord(this);

            Point topLeft = projectToMap(this.Bounds.TopLeft);
            Point bottomRight = projectToMap(this.Bounds.BottomRight);
            pr.Bounds = new Rect(topLeft, bottomRight);

            List<IList<Point>> list =
            new List<IList<Point>>(this.PolylineCollection.Count);
            foreach (IList<Point> lstPoint in this.PolylineCollection)
            {
                List<Point> pointList = new List<Point>(lstPoint.Count);
                foreach (Point oldPoint in lstPoint)
                {
                    pointList.Add(projectToMap(oldPoint));
                }
                list.Add(pointList);
            }
            pr.PolylineCollection = list;
            return pr;
        }
    }

    /// <summary>
    /// A polyline whose X,Y points are followed by a Z block and then an M block. The Z values are
    /// read, but only X and Y reach PolylineCollection.
    /// </summary>
    public class PolyLineZRecord : ShapeRecord
    {
        private Lazy<List<PolylineEntity>> lazyPolylineEntities;

        public PolyLineZRecord(ShapeRecord record)
            : base(record)
        {
            // Uses the same lazy conversion as PolyLineRecord: it is built once from
            // PolylineCollection on first access, keeping X and negating Y.
            lazyPolylineEntities = new Lazy<List<PolylineEntity>>(() =>
            {
                var entities = new List<PolylineEntity>(PolylineCollection.Count);
                foreach (var polyline in PolylineCollection)
                {
                    if (polyline != null && polyline.Any())
                    {
                        var newPolyline = new List<Point>(polyline.Count);
                        foreach (var point in polyline)
                        {
                            newPolyline.Add(new Point(point.X, -point.Y));
                        }
                        entities.Add(new PolylineEntity(newPolyline, false));
                    }
                }
                return entities;
            });
        }

        public IList<IList<Point>> PolylineCollection { get; private set; }
        
        public IEnumerable<PolylineEntity> PolylineEntities { get { return lazyPolylineEntities.Value; } }

        private static void CheckCounts(System.IO.BinaryReader reader, int numParts, int numPoints)
        {
            long remaining = reader.BaseStream.Length - reader.BaseStream.Position;
            if (numParts < 0 || numPoints < 0 || numParts * 4L > remaining || numPoints * 16L > remaining)
                throw new System.IO.InvalidDataException("Invalid part or point count in shape record.");
        }

        public static PolyLineZRecord FromBinaryReader(ShapeRecord record, System.IO.BinaryReader reader)
        {
            PolyLineZRecord shpPoly = new PolyLineZRecord(record);
            var MinPt = new Point(reader.ReadDouble(), reader.ReadDouble());
            var MaxPt = new Point(reader.ReadDouble(), reader.ReadDouble());
            shpPoly.Bounds = new Rect(MinPt, MaxPt);

            int numParts = reader.ReadInt32();//Get numParts
            int numPoints = reader.ReadInt32();//Get numPoints
            CheckCounts(reader, numParts, numPoints);

            int[] partArr = new int[numParts];//Parts index array

            for (int i = 0; i < numParts; i++)
            {
                partArr[i] = reader.ReadInt32();//Get Parts
            }

            List<IList<Point>> polylist = new List<IList<Point>>(numParts);

            Point pt = new Point();

            for (int ipart = 0; ipart < numParts; ipart++)//each part
            {
                int startIndex = partArr[ipart]; //Get every part start point index
                int endIndex;
                if (ipart == numParts - 1)  //Last parts, the last point index is the length of the array
                    endIndex = numPoints;
                else
                    endIndex = partArr[ipart + 1];
                if (startIndex < 0 || startIndex > endIndex || endIndex > numPoints)
                    throw new System.IO.InvalidDataException("Invalid part index in shape record.");
                int length = endIndex - startIndex;
                List<Point> polypoints = new List<Point>(length);
                for (int iPoint = 0; iPoint < length; iPoint++)
                {
                    pt.X = reader.ReadDouble();
                    pt.Y = reader.ReadDouble();
                    if (!Double.IsNaN(pt.Y) && !Double.IsNaN(pt.X))
                        polypoints.Add(pt);//each part has a polyline
                }
                if (polypoints.Count > 1)
                {
                    polylist.Add(polypoints);
                }
            }
            // The Z block, made of two range doubles and one double per point, is consumed so the
            // reader moves past it. numPoints counts every point, including NaN ones and those in
            // dropped parts.
            reader.ReadDouble();//discard zmin,zmax
            reader.ReadDouble();
            List<double> zarr = new List<double>();//altitude array
            for (int i = 0; i < numPoints; i++)
            {
                zarr.Add(reader.ReadDouble());//Get z
            }
            // These two reads sit outside the try, so a stream that ends here throws out of this
            // method to ShapeFileReader.Load.
            reader.ReadDouble();//discard mmin,max
            reader.ReadDouble();
            // Any failure while reading the per-point M values is swallowed, and the record is
            // returned with the points already read.
            try
            {
                //probably don't need these measures
                List<double> marr = new List<double>();//m front-planar measure data
                for (int i = 0; i < numPoints; i++)
                {
                    marr.Add(reader.ReadDouble());//Get m
                }
            }
            catch { 
                // there does not seem to be more data available
            }
            shpPoly.PolylineCollection = polylist;//each record has a geometry with parts and different points
            return shpPoly;
        }

        /// <summary>
        /// Works like PolyLineRecord.ToMap. The Z values were never stored, so the copy carries
        /// only projected X and Y.
        /// </summary>
        public override ShapeRecord ToMap(Func<Point, Point> projectToMap)
        {
            PolyLineZRecord pr =
            new PolyLineZRecord(this);

            Point topLeft = projectToMap(this.Bounds.TopLeft);
            Point bottomRight = projectToMap(this.Bounds.BottomRight);
            pr.Bounds = new Rect(topLeft, bottomRight);

            List<IList<Point>> list =
            new List<IList<Point>>(this.PolylineCollection.Count);
            foreach (IList<Point> lstPoint in this.PolylineCollection)
            {
                List<Point> pointList = new List<Point>(lstPoint.Count);
                foreach (Point oldPoint in lstPoint)
                {
                    pointList.Add(projectToMap(oldPoint));
                }
                list.Add(pointList);
            }
            pr.PolylineCollection = list;
            return pr;
        }
    }
}
