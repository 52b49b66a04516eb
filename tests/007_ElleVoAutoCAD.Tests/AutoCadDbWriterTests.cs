/*
 * Exports entities to a drawing through ICadWriter and reads the drawing database back to check
 * the result. Each test makes a writer from AutoCadDbWriterFactory inside a unique temporary
 * folder, then calls AddLayer, AddEntity or AddEntities. GetDatabase then takes the writer's
 * private db field by reflection, and read transactions list the model-space entities or the layer
 * table. The checks cover layer name clean-up and colours, geometry of each entity kind, text type
 * chosen by line breaks, polygon rings, all-or-nothing batches, and the file extension used when
 * Dispose saves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Autodesk.AutoCAD.DatabaseServices;
using ElleVo.Common.Cad;
using Xunit;
using AcColorMethod = Autodesk.AutoCAD.Colors.ColorMethod;
using DbAttachmentPoint = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint;

namespace ElleVo.AutoCAD.Tests
{
    /// <summary>
    /// The export to an AutoCAD drawing, read back from the drawing database that the AutoCAD
    /// stand-in records.
    /// </summary>
    public class AutoCadDbWriterTests : IDisposable
    {
        /// <summary>
        /// Absolute band used by AssertPoint on each coordinate.
        /// </summary>
        private const double Tolerance = 1e-9;

        /// <summary>
        /// A new GUID per test instance keeps the drawings of different tests apart; Dispose
        /// removes the folder recursively.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "h12-acad-" + Guid.NewGuid().ToString("N"));

        public AutoCadDbWriterTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [WpfFact]
        public void Export_PutsEntitiesOnTheNewLayerWithTheirGeometryAndColours()
        {
            // Disposing the writer at the end of the block is also what saves the drawing, as the
            // last test shows.
            using (var writer = CreateWriter("survey.dwg"))
            {
                // The name is cleaned to "SurveyLines" (the space is dropped), which is the name
                // it is read back under below; the new layer also becomes the drawing's current
                // layer.
                writer.AddLayer("Survey Lines", Color.FromRgb(255, 0, 0));

                var line = LineEntity.Create(0, 0, 10, 0);
                line.Brush = new SolidColorBrush(Color.FromRgb(0, 0, 255));
                var point = PointEntity.Create(3, 4); // no brush: takes the layer's colour
                var circle = CircleEntity.Create(5, 5, 2);
                var polyline = new PolylineEntity(new List<PolylineNode>
                {
                    new PolylineNode { X = 0, Y = 0, Bulge = 1 },
                    new PolylineNode { X = 10, Y = 0 },
                    new PolylineNode { X = 10, Y = 10 },
                }, true);
                var geometry = new GeometryEntity(Geometry.Empty); // not exported

                // Five entities go in and four come out in the same order, because the geometry
                // entity is skipped without an error.
                writer.AddEntities(new AutoCadEntity[] { line, point, geometry, circle, polyline });

                var db = GetDatabase(writer);
                var layer = ReadLayer(db, "SurveyLines");
                Assert.Equal(AcColorMethod.ByColor, layer.Color.ColorMethod);
                // A brush or layer colour is stored as a true RGB colour (ByColor), not as an
                // index.
                Assert.Equal(new byte[] { 255, 0, 0 }, Rgb(layer.Color));
                Assert.Equal(layer.ObjectId, db.Clayer);

                var entities = ReadModelSpace(db);
                Assert.Equal(new[] { "Line", "DBPoint", "Circle", "Polyline" }, entities.Select(e => e.GetType().Name));
                Assert.All(entities, e => Assert.Equal("SurveyLines", e.Layer));

                var acLine = (Line)entities[0];
                AssertPoint(0, 0, acLine.StartPoint.X, acLine.StartPoint.Y);
                AssertPoint(10, 0, acLine.EndPoint.X, acLine.EndPoint.Y);
                Assert.Equal(new byte[] { 0, 0, 255 }, Rgb(acLine.Color));

                var acPoint = (DBPoint)entities[1];
                AssertPoint(3, 4, acPoint.Position.X, acPoint.Position.Y);
                // With no brush, the point's colour is left ByLayer, so it shows in the layer's
                // red.
                Assert.Equal(AcColorMethod.ByLayer, acPoint.Color.ColorMethod);

                var acCircle = (Circle)entities[2];
                AssertPoint(5, 5, acCircle.Center.X, acCircle.Center.Y);
                // The int argument is a precision, so the values are compared rounded to 9
                // decimals.
                Assert.Equal(2, acCircle.Radius, 9);

                var acPolyline = (Polyline)entities[3];
                // The true flag passed to the constructor sets Closed; the first node's Bulge of 1
                // is carried to vertex 0, and nodes without a bulge get 0.
                Assert.True(acPolyline.Closed);
                Assert.Equal(3, acPolyline.NumberOfVertices);
                AssertPoint(10, 10, acPolyline.GetPoint2dAt(2).X, acPolyline.GetPoint2dAt(2).Y);
                Assert.Equal(1, acPolyline.GetBulgeAt(0), 9);
                Assert.Equal(0, acPolyline.GetBulgeAt(1), 9);
            }
        }

        [WpfFact]
        public void AddLayer_NamesThatCleanUpAlike_ShareTheFirstLayerAndItsColour()
        {
            using (var writer = CreateWriter("layers.dwg"))
            {
                writer.AddLayer("Wall A/1", Color.FromRgb(255, 0, 0));
                // Both names clean up to "WallA1" (space and slash removed), so the second call
                // adds no layer and leaves the first colour, red, in place.
                writer.AddLayer("WallA1", Color.FromRgb(0, 255, 0));

                var db = GetDatabase(writer);
                // "0" is the drawing's default layer and comes first in the layer table.
                Assert.Equal(new[] { "0", "WallA1" }, ReadLayerNames(db));
                Assert.Equal(new byte[] { 255, 0, 0 }, Rgb(ReadLayer(db, "WallA1").Color));
            }
        }

        [WpfTheory]
        [InlineData(true, 0, 5, 5, 0)]  // clockwise from 90° to 0°
        [InlineData(false, 5, 0, 0, 5)] // counterclockwise from 0° to 90°
        public void AddEntity_Arc_SweepsCounterclockwiseOverTheSameSpan(bool clockwise, double x1, double y1, double x2, double y2)
        {
            using (var writer = CreateWriter("arc.dwg"))
            {
                writer.AddEntity(new ArcEntity
                {
                    Center = new Point(0, 0),
                    Radius = 5,
                    StartPoint = new Point(x1, y1),
                    EndPoint = new Point(x2, y2),
                    Clockwise = clockwise,
                });

                var arc = (Arc)ReadModelSpace(GetDatabase(writer)).Single();
                Assert.Equal(0, arc.StartAngle, 9);
                Assert.Equal(Math.PI / 2, arc.EndAngle, 9);
                Assert.Equal(5, arc.Radius, 9);
            }
        }

        [WpfFact]
        public void AddEntity_Ellipse_TakesRotationInRadiansAndMinorToMajorRatio()
        {
            using (var writer = CreateWriter("ellipse.dwg"))
            {
                // Arguments are centre (1,2), major radius 4, minor radius 2 and rotation π/2 in
                // radians: rotating the vector (4,0) by π/2 gives the major axis (0,4), and 2/4
                // gives a radius ratio of 0.5.
                writer.AddEntity(EllipseEntity.Create(1, 2, 4, 2, Math.PI / 2));

                var ellipse = (Ellipse)ReadModelSpace(GetDatabase(writer)).Single();
                AssertPoint(1, 2, ellipse.Center.X, ellipse.Center.Y);
                AssertPoint(0, 4, ellipse.MajorAxis.X, ellipse.MajorAxis.Y);
                Assert.Equal(0.5, ellipse.RadiusRatio, 9);
                Assert.True(ellipse.Closed);
            }
        }

        [WpfTheory]
        [InlineData("Line 1\r\nLine 2", typeof(MText))]
        [InlineData("Line 1\nLine 2", typeof(DBText))]
        [InlineData("   ", null)]
        public void AddEntity_Text_MultilineOnlyForCrLf(string text, Type expectedType)
        {
            using (var writer = CreateWriter("text.dwg"))
            {
                // 0.25 is the rotation and 1.5 the height, as the assertions below show;
                // whitespace-only text yields no entity at all.
                writer.AddEntity(TextEntity.Create(text, new Point(2, 3), ElleVo.Common.Cad.AttachmentPoint.MiddleCenter, 0.25, 1.5, null));

                var entities = ReadModelSpace(GetDatabase(writer));
                // A null expected type marks the case in which nothing may be written.
                if (expectedType == null)
                {
                    Assert.Empty(entities);
                    return;
                }

                var entity = Assert.Single(entities);
                Assert.IsType(expectedType, entity);
                if (entity is MText mText)
                {
                    // Only a CR LF pair makes multiline text; a bare LF stays in a single-line
                    // DBText, whose point goes to AlignmentPoint and whose attachment goes to
                    // Justify.
                    Assert.Equal(text, mText.Contents);
                    Assert.Equal(DbAttachmentPoint.MiddleCenter, mText.Attachment);
                    AssertPoint(2, 3, mText.Location.X, mText.Location.Y);
                    Assert.Equal(1.5, mText.TextHeight, 9);
                    Assert.Equal(0.25, mText.Rotation, 9);
                }
                else
                {
                    var dbText = (DBText)entity;
                    Assert.Equal(text, dbText.TextString);
                    Assert.Equal(DbAttachmentPoint.MiddleCenter, dbText.Justify);
                    AssertPoint(2, 3, dbText.AlignmentPoint.X, dbText.AlignmentPoint.Y);
                    Assert.Equal(1.5, dbText.Height, 9);
                    Assert.Equal(0.25, dbText.Rotation, 9);
                }
            }
        }

        [WpfFact]
        public void AddEntities_Polygon_WritesEachRingAsClosedPolylineAndSkipsDegenerateRings()
        {
            using (var writer = CreateWriter("polygon.dwg"))
            {
                var exterior = Square(0, 0, 10);
                var hole = Square(2, 2, 2);
                var degenerate = new List<PolylineNode> { new PolylineNode { X = 5, Y = 5 } };
                // The one-node ring cannot form a closed shape and is dropped, so only the
                // exterior and the hole are written.
                var polygon = PolygonEntity.Create(exterior, new List<IList<PolylineNode>> { hole, degenerate });
                polygon.Brush = new SolidColorBrush(Color.FromRgb(0, 128, 0));

                writer.AddEntities(new AutoCadEntity[] { polygon });

                var rings = ReadModelSpace(GetDatabase(writer)).Cast<Polyline>().ToList();
                Assert.Equal(2, rings.Count);
                Assert.All(rings, r => Assert.True(r.Closed));
                Assert.All(rings, r => Assert.Equal(0, r.Thickness));
                // Each ring takes the polygon's brush colour.
                Assert.All(rings, r => Assert.Equal(new byte[] { 0, 128, 0 }, Rgb(r.Color)));
                Assert.Equal(4, rings[0].NumberOfVertices);
                AssertPoint(10, 10, rings[0].GetPoint2dAt(2).X, rings[0].GetPoint2dAt(2).Y);
                // The hole starts at (2,2) with size 2, so its third vertex is (4,4).
                AssertPoint(4, 4, rings[1].GetPoint2dAt(2).X, rings[1].GetPoint2dAt(2).Y);
            }
        }

        [WpfFact]
        public void AddEntities_UnknownEntity_ThrowsAndDiscardsTheWholeBatch()
        {
            using (var writer = CreateWriter("batch.dwg"))
            {
                var batch = new AutoCadEntity[] { LineEntity.Create(0, 0, 1, 1), new UnknownEntity() };

                // The unknown type throws, and the line before it is absent from model space as
                // well, so a batch is written whole or not at all.
                Assert.Throws<ArgumentOutOfRangeException>(() => writer.AddEntities(batch));
                Assert.Empty(ReadModelSpace(GetDatabase(writer)));
            }
        }

        [WpfFact]
        public void AddEntity_Polygon_WritesItsRingAsClosedPolyline()
        {
            using (var writer = CreateWriter("single.dwg"))
            {
                var polygon = PolygonEntity.Create(Square(0, 0, 1), new List<IList<PolylineNode>>());

                // AddEntity also accepts a polygon, not only AddEntities.
                writer.AddEntity(polygon);

                var ring = (Polyline)Assert.Single(ReadModelSpace(GetDatabase(writer)));
                Assert.True(ring.Closed);
                Assert.Equal(4, ring.NumberOfVertices);
            }
        }

        [WpfTheory]
        [InlineData("plan.txt", "plan.dwg")]
        [InlineData("plan.DXF", "plan.DXF")]
        public void Dispose_SavesUnderTheDrawingExtension(string requested, string expected)
        {
            // No using block, because disposal is the step under test.
            var writer = CreateWriter(requested);
            writer.AddEntity(LineEntity.Create(0, 0, 1, 1));
            // Removing any earlier file ensures that the file found afterwards was written by
            // Dispose; File.Delete does not throw when the file is missing.
            File.Delete(Path.Combine(folder, expected));

            writer.Dispose();

            // An extension other than DXF is replaced by .dwg, while "plan.DXF" keeps its
            // upper-case extension.
            Assert.True(File.Exists(Path.Combine(folder, expected)));
        }

        private ICadWriter CreateWriter(string fileName)
        {
            // Typed as the interface, so the tests go through the same entry point as other
            // callers.
            ICadWriterFactory factory = new AutoCadDbWriterFactory();
            return factory.CreateWriter(Path.Combine(folder, fileName));
        }

        /// <summary>
        /// The writer keeps its drawing in a private field.
        /// </summary>
        private static Database GetDatabase(ICadWriter writer)
        {
            // GetField returns null if the field is renamed, and the tests then fail here with a
            // NullReferenceException.
            return (Database)writer.GetType().GetField("db", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(writer);
        }

        private static List<Entity> ReadModelSpace(Database db)
        {
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var blockTable = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                var modelSpace = (BlockTableRecord)tr.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                // Enumerating the record yields object ids in insertion order, which the order
                // checks in the tests rely on.
                var entities = modelSpace.Select(id => (Entity)tr.GetObject(id, OpenMode.ForRead)).ToList();
                tr.Commit();
                return entities;
            }
        }

        private static List<string> ReadLayerNames(Database db)
        {
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var layerTable = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                var names = layerTable.Select(id => ((LayerTableRecord)tr.GetObject(id, OpenMode.ForRead)).Name).ToList();
                tr.Commit();
                return names;
            }
        }

        private static LayerTableRecord ReadLayer(Database db, string name)
        {
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var layerTable = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                var layer = (LayerTableRecord)tr.GetObject(layerTable[name], OpenMode.ForRead);
                tr.Commit();
                return layer;
            }
        }

        private static byte[] Rgb(Autodesk.AutoCAD.Colors.Color color)
        {
            // Only the red, green and blue bytes are compared, so these checks assume a colour
            // that has an RGB value.
            return new[] { color.ColorValue.R, color.ColorValue.G, color.ColorValue.B };
        }

        private static void AssertPoint(double expectedX, double expectedY, double x, double y)
        {
            // InRange is inclusive, so a difference of exactly Tolerance still passes.
            Assert.InRange(x, expectedX - Tolerance, expectedX + Tolerance);
            Assert.InRange(y, expectedY - Tolerance, expectedY + Tolerance);
        }

        private static List<PolylineNode> Square(double x, double y, double size)
        {
            // The corners are listed counterclockwise from (x,y), so index 2 is the far corner
            // (x+size, y+size).
            return new List<PolylineNode>
            {
                new PolylineNode { X = x, Y = y },
                new PolylineNode { X = x + size, Y = y },
                new PolylineNode { X = x + size, Y = y + size },
                new PolylineNode { X = x, Y = y + size },
            };
        }

        /// <summary>
        /// A subclass that the writer has no case for, used to trigger its
        /// ArgumentOutOfRangeException.
        /// </summary>
        private class UnknownEntity : AutoCadEntity
        {
            public override Geometry GetGeometry(Point layerOrigin) => Geometry.Empty;
        }
    }
}
