/*
 * Writes drawings through the AutoCAD database API, producing a DWG file, or a DXF file when the
 * given name ends in .dxf. The constructor builds a new in-memory database with a default drawing,
 * sets the font of its current text style and saves it once. Callers then add layouts, layers and
 * entities; each public call opens its own transaction and commits only after all its steps
 * succeed. Entities are converted one shape at a time and appended to model space. The final file
 * is written only by Dispose, which must be called after all additions.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ElleVo.Common.Cad;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using MediaColor = System.Windows.Media.Color;

namespace ElleVo.AutoCAD
{
    /// <summary>
    /// Exported through MEF as an ICadWriter, so the writer is found by contract type rather than
    /// referenced directly.
    /// </summary>
    [Export(typeof(ICadWriter))]
    internal class AutoCadDbWriter : ICadWriter, IDisposable
    {
        private const string DxfExtension = ".dxf";

        private const string DwgExtension = ".dwg";

        /// <summary>
        /// Holds the whole drawing in memory between construction and Dispose; every add method
        /// writes into it.
        /// </summary>
        private readonly Database db;

        /// <summary>
        /// Target path with its extension forced to .dxf or .dwg to match saveAsDxf; Dispose writes
        /// to this path.
        /// </summary>
        private readonly string fileName;

        /// <summary>
        /// Chosen once from the extension passed to the constructor; it decides whether Dispose
        /// calls DxfOut or SaveAs.
        /// </summary>
        private readonly bool saveAsDxf;

        public AutoCadDbWriter(string fileName)
        {
            // The format is decided before the name is normalized: "plan.DXF" gives true and keeps
            // its name, while "plan.txt" gives false and becomes "plan.dwg".
            this.saveAsDxf = IsDxf(fileName);
            this.fileName = this.saveAsDxf ? GetDxfFileName(fileName) : GetDwgFileName(fileName);
            // The name fields are set first, but no database is created unless the AutoCAD runtime
            // reports itself ready, so a failed check throws before any file is touched.
            if (!AutoCadDwgList.Instance.EnsureValid())
            {
                throw new InvalidOperationException("AutoCAD has not been initialized");
            }

            // The first argument asks for a default drawing (standard tables, model space, current
            // text style), which SetDefaultFont and the add methods rely on; the second creates
            // the database without an editor document.
            this.db = new Database(true, true);
            this.SetDefaultFont();
            this.db.SaveAs(fileName, DwgVersion.Current);
        }

        private static bool IsDxf(string fileName)
        {
            // The comparison is case-insensitive, so ".DXF" and ".Dxf" both select DXF output.
            return Path.GetExtension(fileName).ToLowerInvariant() == DxfExtension;
        }

        private static string GetDxfFileName(string fileName)
        {
            // Keeps a name that already ends in .dxf in any case; any other extension is replaced,
            // and a name with no extension gets .dxf appended.
            return string.Equals(Path.GetExtension(fileName).ToLowerInvariant(), DxfExtension) ? fileName : Path.ChangeExtension(fileName, DxfExtension);
        }

        private static string GetDwgFileName(string fileName)
        {
            // Same rule as GetDxfFileName, but for .dwg.
            return string.Equals(Path.GetExtension(fileName).ToLowerInvariant(), DwgExtension) ? fileName : Path.ChangeExtension(fileName, DwgExtension);
        }

        public void Dispose()
        {
            // Recomputes the drawing extents from the entities added so far, so the saved file's
            // stored extents cover everything written.
            this.db.UpdateExt(true);
            if (this.saveAsDxf)
            {
                // The 5 is the number of decimal places written for real values in the DXF text.
                this.db.DxfOut(GetDxfFileName(this.fileName), 5, DwgVersion.Current);
            }
            else
            {
                this.db.SaveAs(this.fileName, DwgVersion.Current);
            }

            // Disposing the database after writing releases its native resources; no further calls
            // on this writer are possible after this.
            this.db?.Dispose();
        }

        public static string Name
        {
            get { return "Autodesk RealDWG (*.dwg)"; }
        }

        public static string Description
        {
            get { return "Autodesk® RealDWG by Autodesk, Inc."; }
        }

        /// <summary>
        /// Reports only the DWG extension, although the same writer emits DXF when constructed with
        /// a .dxf name.
        /// </summary>
        public static string Extension
        {
            get { return DwgExtension; }
        }

        /// <summary>
        /// Runs once from the constructor, inside its own transaction, before any text entity
        /// exists.
        /// </summary>
        private void SetDefaultFont()
        {
            using (Transaction transaction = this.db.TransactionManager.StartTransaction())
            {
                // db.Textstyle is the id of the current text style, so every text added later
                // without its own style uses the font set here.
                TextStyleTableRecord textStyleTableRecord = transaction.GetObject(this.db.Textstyle, OpenMode.ForWrite) as TextStyleTableRecord;
                _ = textStyleTableRecord.Font;
                // Points the style at the Tahoma.shx font file; the change takes effect only
                // through the Commit below.
                textStyleTableRecord.FileName = "Tahoma.shx";

                transaction.Commit();
            }
        }

        /// <summary>
        /// Adds an empty layout with the given name; if a layout with that name already exists
        /// nothing changes, and the min and max points are not read.
        /// </summary>
        public void CreateLayout(string layoutName, Point min, Point max)
        {
            using (Transaction transaction = this.db.TransactionManager.StartTransaction())
            {
                DBDictionary dbDictionary = transaction.GetObject(this.db.LayoutDictionaryId, OpenMode.ForRead) as DBDictionary;
                if (dbDictionary == null)
                {
                    // Returning here disposes the transaction without Commit, which aborts it, but
                    // nothing had been changed yet.
                    return;
                }

                if (!dbDictionary.Contains(layoutName))
                {
                    Layout layout = new Layout
                    {
                        LayoutName = layoutName
                    };
                    // A layout needs its own block table record to hold its contents, so that
                    // record is created first and the layout is then bound to it.
                    using (BlockTable blockTable = transaction.GetObject(this.db.BlockTableId, OpenMode.ForRead) as BlockTable)
                    {
                        using (BlockTableRecord btrLayout = new BlockTableRecord())
                        {
                            btrLayout.Name = layoutName;
                            // The table was opened read-only; it is raised to write only for the
                            // Add and lowered again at once.
                            blockTable.UpgradeOpen();
                            ObjectId btrId = blockTable.Add(btrLayout);
                            blockTable.DowngradeOpen();
                            // The new record must be registered with the transaction before the
                            // layout refers to its id, so both are committed or aborted together.
                            transaction.AddNewlyCreatedDBObject(btrLayout, true);

                            // Adds the layout to the database's layout dictionary and links it to
                            // the block record created above.
                            layout.AddToLayoutDictionary(this.db, btrId);
                            transaction.AddNewlyCreatedDBObject(layout, true);
                        }
                    }
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// Ensures a layer exists and makes it current; an existing layer keeps its old color, and
        /// the color argument is applied only when the layer is new.
        /// </summary>
        public void AddLayer(string layerName, MediaColor color)
        {
            using (Transaction transaction = this.db.TransactionManager.StartTransaction())
            {
                LayerTable layerTable = transaction.GetObject(this.db.LayerTableId, OpenMode.ForRead) as LayerTable;
                // The name is passed through MakeValidLayerName first, and that result, not the
                // raw argument, is used for the lookup, the new record and the current-layer
                // assignment.
                string name = layerName.MakeValidLayerName();
                if (!layerTable.Has(name))
                {
                    using (LayerTableRecord layerTableRecord = new LayerTableRecord())
                    {
                        layerTableRecord.Color = Color.FromColor(color);
                        layerTableRecord.Name = name;

                        // Opening the layer table for write in the same transaction upgrades the
                        // already opened object, which the Add below needs.
                        transaction.GetObject(this.db.LayerTableId, OpenMode.ForWrite);
                        layerTable.Add(layerTableRecord);
                        transaction.AddNewlyCreatedDBObject(layerTableRecord, true);
                    }
                }

                // Runs for both new and existing layers, so the last AddLayer call decides the
                // database's current layer.
                this.db.Clayer = layerTable[name];
                transaction.Commit();
            }
        }

        /// <summary>
        /// Adds all entities to model space in one transaction: an empty sequence returns before
        /// any transaction is opened, and an unsupported entity type throws before Commit, so the
        /// whole batch is discarded rather than half written.
        /// </summary>
        public void AddEntities(IEnumerable<AutoCadEntity> entities)
        {
            if (!entities.Any())
            {
                return;
            }

            using (Transaction transaction = this.db.TransactionManager.StartTransaction())
            {
                using (BlockTable blockTable = transaction.GetObject(this.db.BlockTableId, OpenMode.ForRead) as BlockTable)
                {
                    using (BlockTableRecord blockTableRecord = transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord)
                    {
                        foreach (var entity in entities)
                        {
                            // Cases are tested top to bottom. C# rejects a case already covered by
                            // an earlier one, so LineEntity, PointEntity, PolylineEntity,
                            // TextEntity and PolygonEntity cannot derive from GeometryEntity; any
                            // other GeometryEntity is skipped silently, and any other type reaches
                            // default.
                            switch (entity)
                            {
                                case ArcEntity arcEntity:
                                    this.AddEntity(arcEntity, transaction, blockTableRecord);
                                    break;

                                case CircleEntity circleEntity:
                                    this.AddEntity(circleEntity, transaction, blockTableRecord);
                                    break;

                                case EllipseEntity ellipseEntity:
                                    this.AddEntity(ellipseEntity, transaction, blockTableRecord);
                                    break;

                                case EllipticalArc ellipticalArc:
                                    this.AddEntity(ellipticalArc, transaction, blockTableRecord);
                                    break;

                                case GeometryEntity _:
                                    // Ignore all other geometry entities
                                    break;

                                case LineEntity lineEntity:
                                    this.AddEntity(lineEntity, transaction, blockTableRecord);
                                    break;

                                case PointEntity pointEntity:
                                    this.AddEntity(pointEntity, transaction, blockTableRecord);
                                    break;

                                case PolylineEntity polylineEntity:
                                    this.AddEntity(polylineEntity, transaction, blockTableRecord);
                                    break;

                                case TextEntity textEntity:
                                    this.AddEntity(textEntity, transaction, blockTableRecord);
                                    break;

                                // Polygons are handled here and in the single-entity overload
                                // below.
                                case PolygonEntity polygonEntity:
                                    this.AddEntity(polygonEntity, transaction, blockTableRecord);
                                    break;

                                default:
                                    // Throwing inside the loop leaves the transaction uncommitted,
                                    // so entities handled earlier in this call are also dropped.
                                    throw new ArgumentOutOfRangeException(nameof(entity));
                            }
                        }
                    }
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// Single-entity form of AddEntities with the same dispatch and skip rules, but each call
        /// opens and commits its own transaction.
        /// </summary>
        public void AddEntity(AutoCadEntity entity)
        {
            using (Transaction transaction = this.db.TransactionManager.StartTransaction())
            {
                using (BlockTable blockTable = transaction.GetObject(this.db.BlockTableId, OpenMode.ForRead) as BlockTable)
                {
                    using (BlockTableRecord blockTableRecord = transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord)
                    {
                        switch (entity)
                        {
                            case ArcEntity arcEntity:
                                this.AddEntity(arcEntity, transaction, blockTableRecord);
                                break;

                            case CircleEntity circleEntity:
                                this.AddEntity(circleEntity, transaction, blockTableRecord);
                                break;

                            case EllipseEntity ellipseEntity:
                                this.AddEntity(ellipseEntity, transaction, blockTableRecord);
                                break;

                            case EllipticalArc ellipticalArc:
                                this.AddEntity(ellipticalArc, transaction, blockTableRecord);
                                break;

                            case GeometryEntity _:
                                // Ignore generic geometry entities
                                break;

                            case LineEntity lineEntity:
                                this.AddEntity(lineEntity, transaction, blockTableRecord);
                                break;

                            case PointEntity pointEntity:
                                this.AddEntity(pointEntity, transaction, blockTableRecord);
                                break;

                            case PolylineEntity polylineEntity:
                                this.AddEntity(polylineEntity, transaction, blockTableRecord);
                                break;

                            case TextEntity textEntity:
                                this.AddEntity(textEntity, transaction, blockTableRecord);
                                break;

                            case PolygonEntity polygonEntity:
                                this.AddEntity(polygonEntity, transaction, blockTableRecord);
                                break;

                            default:
                                throw new ArgumentOutOfRangeException(nameof(entity));
                        }
                    }
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// Degrees are converted to radians, so 90 becomes about 1.5708.
        /// </summary>
        private void AddEntity(ArcEntity entity, Transaction transaction, BlockTableRecord blockTableRecord)
        {
            var startAngle = entity.StartAngleDegrees * Math.PI / 180;
            var endAngle = entity.EndAngleDegrees * Math.PI / 180;
            // AutoCAD arcs always run counterclockwise from start to end, so a clockwise arc swaps
            // its angles: clockwise from 0 to 90 degrees is the same curve as counterclockwise
            // from 90 to 0, a 270 degree sweep.
            using (Arc arc = new Arc(entity.Center.ToPoint3d(), entity.Radius, entity.Clockwise ? endAngle : startAngle, entity.Clockwise ? startAngle : endAngle))
            {
                arc.Thickness = entity.Thickness;
                arc.Color = entity.Brush.ToColor();
                // The entity must be appended to model space before the transaction can take
                // ownership of it.
                blockTableRecord.AppendEntity(arc);
                transaction.AddNewlyCreatedDBObject(arc, true);
            }
        }

        private void AddEntity(CircleEntity entity, Transaction transaction, BlockTableRecord blockTableRecord)
        {
            using (Circle circle = new Circle())
            {
                circle.Center = entity.Center.ToPoint3d();
                circle.Radius = entity.Radius;
                circle.Thickness = entity.Thickness;
                circle.Color = entity.Brush.ToColor();

                blockTableRecord.AppendEntity(circle);
                transaction.AddNewlyCreatedDBObject(circle, true);
            }
        }

        /// <summary>
        /// Builds the major axis by turning the X axis by Rotation (radians) about Z and scaling
        /// it: MajorRadius 10, MinorRadius 5, Rotation 0 gives the axis (10, 0, 0) and a radius
        /// ratio of 0.5.
        /// </summary>
        private void AddEntity(EllipseEntity entity, Transaction transaction, BlockTableRecord blockTableRecord)
        {
            var rotatedVector = Vector3d.XAxis.RotateBy(entity.Rotation, Vector3d.ZAxis);
            rotatedVector = rotatedVector.MultiplyBy(entity.MajorRadius);

            // Parameters 0 to 2π describe a full closed ellipse.
            using (Ellipse ellipse = new Ellipse(entity.Center.ToPoint3d(), Vector3d.ZAxis,
                rotatedVector, entity.MinorRadius / entity.MajorRadius, 0, 360 * Math.PI / 180))
            {
                // A null ellipse is left out of the drawing; the using block disposes it and
                // nothing is appended.
                if (ellipse.IsNull)
                {
                    return;
                }

                ellipse.Color = entity.Brush.ToColor();

                blockTableRecord.AppendEntity(ellipse);
                transaction.AddNewlyCreatedDBObject(ellipse, true);
            }
        }

        /// <summary>
        /// Uses the same axis and ratio as the full ellipse, but limits it to the start and end
        /// angles converted to radians.
        /// </summary>
        private void AddEntity(EllipticalArc entity, Transaction transaction, BlockTableRecord blockTableRecord)
        {
            var rotatedVector = Vector3d.XAxis.RotateBy(entity.Rotation, Vector3d.ZAxis);
            rotatedVector = rotatedVector.MultiplyBy(entity.MajorRadius);
            var startAngle = entity.StartAngleDegrees * Math.PI / 180;
            var endAngle = entity.EndAngleDegrees * Math.PI / 180;

            // As with Arc, the ellipse runs counterclockwise, so a clockwise elliptical arc swaps
            // its start and end angles to trace the same curve.
            using (Ellipse ellipse = new Ellipse(entity.Center.ToPoint3d(), Vector3d.ZAxis,
                rotatedVector, entity.MinorRadius / entity.MajorRadius,
                entity.Clockwise ? endAngle : startAngle, entity.Clockwise ? startAngle : endAngle))
            {
                if (ellipse.IsNull)
                {
                    return;
                }

                // Unlike the other shapes, the elliptical shapes take no thickness from the
                // entity.
                ellipse.Color = entity.Brush.ToColor();

                blockTableRecord.AppendEntity(ellipse);
                transaction.AddNewlyCreatedDBObject(ellipse, true);
            }
        }

        private void AddEntity(LineEntity entity, Transaction transaction, BlockTableRecord blockTableRecord)
        {
            using (Line line = new Line(entity.StartPoint.ToPoint3d(), entity.EndPoint.ToPoint3d()))
            {
                line.Thickness = entity.Thickness;
                line.Color = entity.Brush.ToColor();
                blockTableRecord.AppendEntity(line);
                transaction.AddNewlyCreatedDBObject(line, true);
            }
        }

        private void AddEntity(PointEntity entity, Transaction transaction, BlockTableRecord blockTableRecord)
        {
            using (DBPoint point = new DBPoint())
            {
                point.Position = entity.Origin.ToPoint3d();
                point.Thickness = entity.Thickness;
                point.Color = entity.Brush.ToColor();
                blockTableRecord.AppendEntity(point);
                transaction.AddNewlyCreatedDBObject(point, true);
            }
        }

        private void AddEntity(PolylineEntity entity, Transaction transaction, BlockTableRecord blockTableRecord)
        {
            // The node count is passed as the initial vertex capacity; the vertices themselves are
            // added in the loop.
            using (Polyline polyline = new Polyline(entity.Nodes.Count))
            {
                for (int i = 0; i < entity.Nodes.Count; i++)
                {
                    // Each node keeps its bulge, the tangent of a quarter of the arc angle of the
                    // segment that starts at this node (0 is a straight segment); start and end
                    // widths are 0.
                    polyline.AddVertexAt(i, new Point2d(entity.Nodes[i].X, entity.Nodes[i].Y), entity.Nodes[i].Bulge, 0, 0);
                }

                polyline.Thickness = entity.Thickness;
                polyline.Color = entity.Brush.ToColor();
                // When Closed is true AutoCAD draws an extra segment from the last node back to
                // the first, using the last node's bulge.
                polyline.Closed = entity.Closed;
                blockTableRecord.AppendEntity(polyline);
                transaction.AddNewlyCreatedDBObject(polyline, true);
            }
        }

        /// <summary>
        /// A polygon becomes separate closed polylines, one for the exterior ring and one for each
        /// interior ring, all with the polygon's color and zero thickness; no fill or hatch links
        /// the holes to the outline.
        /// </summary>
        private void AddEntity(PolygonEntity entity, Transaction transaction, BlockTableRecord blockTableRecord)
        {
            Color color = entity.Brush.ToColor();
            AddPolygonRing(entity.ExteriorRing, 0.0, color, transaction, blockTableRecord);
            foreach (IList<PolylineNode> interiorRing in entity.InteriorRings)
            {
                AddPolygonRing(interiorRing, 0.0, color, transaction, blockTableRecord);
            }
        }

        /// <summary>
        /// Used only for polygon rings; unlike PolylineEntity it always closes the shape, so the
        /// ring need not repeat its first node at the end.
        /// </summary>
        private void AddPolygonRing(IList<PolylineNode> nodes, double thickness, Color color, Transaction transaction, BlockTableRecord blockTableRecord)
        {
            // A missing ring or one with a single node is skipped without error, since it cannot
            // form a segment.
            if (nodes == null || nodes.Count < 2)
            {
                return;
            }

            using (Polyline polyline = new Polyline(nodes.Count))
            {
                for (int i = 0; i < nodes.Count; i++)
                {
                    polyline.AddVertexAt(i, new Point2d(nodes[i].X, nodes[i].Y), nodes[i].Bulge, 0.0, 0.0);
                }

                polyline.Thickness = thickness;
                polyline.Color = color;
                polyline.Closed = true;
                blockTableRecord.AppendEntity(polyline);
                transaction.AddNewlyCreatedDBObject(polyline, true);
            }
        }

        private void AddEntity(TextEntity entity, Transaction transaction, BlockTableRecord blockTableRecord)
        {
            // Empty or whitespace-only text adds nothing.
            if (string.IsNullOrWhiteSpace(entity.TextString))
            {
                return;
            }

            // Only a CRLF pair selects multi-line MText; text with a lone "\n" or "\r" goes to
            // single-line DBText.
            if (entity.TextString.Contains("\r\n"))
            {
                using (MText text = new MText())
                {
                    text.Location = entity.Origin.ToPoint3d();
                    text.Rotation = entity.Rotation;
                    text.TextHeight = entity.Height;
                    text.Contents = entity.TextString;
                    text.Color = entity.Brush.ToColor();
                    // The same attachment conversion serves both text kinds: here it sets the
                    // MText attachment point, below it sets DBText justification.
                    text.Attachment = entity.AttachmentPoint.ToDbAttachmentPoint();
                    blockTableRecord.AppendEntity(text);
                    transaction.AddNewlyCreatedDBObject(text, true);
                }
            }
            else
            {
                using (DBText text = new DBText())
                {
                    // Rotation is given to AutoCAD unchanged, so it is taken as radians, as
                    // AutoCAD expects.
                    text.Rotation = entity.Rotation;
                    text.Height = entity.Height;
                    text.TextString = entity.TextString;
                    text.Color = entity.Brush.ToColor();
                    text.Position = entity.Origin.ToPoint3d();
                    text.Justify = entity.AttachmentPoint.ToDbAttachmentPoint();
                    // The alignment point is set after Justify and serves as the anchor for the
                    // chosen justification. Position covers base-left justification.
                    text.AlignmentPoint = entity.Origin.ToPoint3d();
                    // AdjustAlignment uses this database's text styles to recompute the final
                    // position from the alignment point and justification, which is why both
                    // points are set first.
                    text.AdjustAlignment(this.db);
                    blockTableRecord.AppendEntity(text);
                    transaction.AddNewlyCreatedDBObject(text, true);
                }
            }
        }
    }
}
