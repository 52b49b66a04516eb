// Stand-in for Autodesk AutoCAD (a CAD host): a drawing database. It holds its symbol tables, blocks, entities and
// layouts in memory, where a test can read them back. SaveAs and DxfOut write a plain text listing
// of it (no DWG or DXF writer is here); ReadDwgFile and DxfIn read no drawing files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed class Database : IDisposable
    {
        private static long lastHandle;

        private readonly Dictionary<ObjectId, DBObject> objects = new Dictionary<ObjectId, DBObject>();

        private ObjectId clayer;

        /// <summary>
        /// The tables are always there; buildDefaultDrawing adds what a new AutoCAD drawing
        /// starts with: layer 0, text style Standard, the line types ByBlock, ByLayer and
        /// Continuous, dimension style Standard, model space and paper space with layouts Model and
        /// Layout1.
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            TransactionManager = new TransactionManager(this);
            BlockTableId = AddObject(new BlockTable(), null);
            LayerTableId = AddObject(new LayerTable(), null);
            TextStyleTableId = AddObject(new TextStyleTable(), null);
            LinetypeTableId = AddObject(new LinetypeTable(), null);
            DimStyleTableId = AddObject(new DimStyleTable(), null);
            UcsTableId = AddObject(new UcsTable(), null);
            LayoutDictionaryId = AddObject(new DBDictionary(), null);

            if (buildDefaultDrawing)
            {
                clayer = AddRecord(LayerTableId, new LayerTableRecord { Name = "0" });
                Textstyle = AddRecord(TextStyleTableId, new TextStyleTableRecord { Name = "Standard", FileName = "txt" });
                AddRecord(LinetypeTableId, new LinetypeTableRecord { Name = "ByBlock" });
                AddRecord(LinetypeTableId, new LinetypeTableRecord { Name = "ByLayer" });
                AddRecord(LinetypeTableId, new LinetypeTableRecord { Name = "Continuous" });
                AddRecord(DimStyleTableId, new DimStyleTableRecord { Name = "Standard" });
                var modelSpaceId = AddRecord(BlockTableId, new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
                var paperSpaceId = AddRecord(BlockTableId, new BlockTableRecord { Name = BlockTableRecord.PaperSpace });
                new Layout { LayoutName = "Model" }.AddToLayoutDictionary(this, modelSpaceId);
                new Layout { LayoutName = "Layout1" }.AddToLayoutDictionary(this, paperSpaceId);
                foreach (var obj in objects.Values)
                {
                    obj.IsWriteEnabled = false;
                }
            }
        }

        public TransactionManager TransactionManager { get; }

        public ObjectId BlockTableId { get; }

        public ObjectId LayerTableId { get; }

        public ObjectId TextStyleTableId { get; }

        public ObjectId LinetypeTableId { get; }

        public ObjectId DimStyleTableId { get; }

        public ObjectId UcsTableId { get; }

        public ObjectId LayoutDictionaryId { get; }

        /// <summary>
        /// The current text style.
        /// </summary>
        public ObjectId Textstyle { get; set; }

        /// <summary>
        /// The current layer, which new entities take when appended without a layer of their own.
        /// </summary>
        public ObjectId Clayer
        {
            get => clayer;
            set
            {
                if (!(GetObjectById(value) is LayerTableRecord))
                {
                    throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "Clayer must name a layer of this database.");
                }

                clayer = value;
            }
        }

        public Point3d Extmin { get; private set; } = new Point3d(1e20, 1e20, 1e20);

        public Point3d Extmax { get; private set; } = new Point3d(-1e20, -1e20, -1e20);

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// The file that the drawing was last saved to.
        /// </summary>
        public string Filename { get; private set; }

        /// <summary>
        /// Recomputes Extmin and Extmax from the model space entities that have extents; with none
        /// they keep AutoCAD's empty values (1e20 and -1e20).
        /// </summary>
        public void UpdateExt(bool bBestFit)
        {
            Extents3d? extents = null;
            var blockTable = (BlockTable)GetObjectById(BlockTableId);
            if (blockTable.Has(BlockTableRecord.ModelSpace))
            {
                foreach (var id in (BlockTableRecord)GetObjectById(blockTable[BlockTableRecord.ModelSpace]))
                {
                    var bounds = ((Entity)GetObjectById(id)).Bounds;
                    if (bounds.HasValue)
                    {
                        var e = extents ?? bounds.Value;
                        e.AddExtents(bounds.Value);
                        extents = e;
                    }
                }
            }

            Extmin = extents?.MinPoint ?? new Point3d(1e20, 1e20, 1e20);
            Extmax = extents?.MaxPoint ?? new Point3d(-1e20, -1e20, -1e20);
        }

        public void SaveAs(string fileName, DwgVersion version)
        {
            File.WriteAllText(fileName, GetListing());
            Filename = fileName;
        }

        public void DxfOut(string fileName, int precision, DwgVersion dwgVer)
        {
            File.WriteAllText(fileName, GetListing());
        }

        public void ReadDwgFile(string fileName, FileOpenMode mode, bool allowCPConversion, string password)
        {
            throw new Runtime.Exception(Runtime.ErrorStatus.FilerError, "The AutoCAD stand-in reads no drawing files.");
        }

        public void DxfIn(string fileName, string logFilename)
        {
            throw new Runtime.Exception(Runtime.ErrorStatus.FilerError, "The AutoCAD stand-in reads no drawing files.");
        }

        public void Dispose()
        {
            IsDisposed = true;
        }

        /// <summary>
        /// A plain text listing: the layers, text styles and layouts, then every block with its
        /// entities, one a line.
        /// </summary>
        public string GetListing()
        {
            var sb = new StringBuilder();
            sb.AppendLine("; drawing listing written by the AutoCAD stand-in (not a DWG or DXF file)");
            foreach (var id in (LayerTable)GetObjectById(LayerTableId))
            {
                sb.AppendLine(GetObjectById(id).ToString());
            }

            foreach (var id in (TextStyleTable)GetObjectById(TextStyleTableId))
            {
                sb.AppendLine(GetObjectById(id).ToString());
            }

            foreach (var entry in (DBDictionary)GetObjectById(LayoutDictionaryId))
            {
                sb.AppendLine(GetObjectById(entry.Value).ToString());
            }

            foreach (var blockId in (BlockTable)GetObjectById(BlockTableId))
            {
                var block = (BlockTableRecord)GetObjectById(blockId);
                sb.AppendLine(block.ToString());
                foreach (var id in block)
                {
                    sb.AppendLine("\t" + GetObjectById(id));
                }
            }

            return sb.ToString();
        }

        internal DBObject GetObjectById(ObjectId id)
        {
            objects.TryGetValue(id, out var obj);
            return obj;
        }

        internal ObjectId AddObject(DBObject obj, DBObject owner)
        {
            var id = new ObjectId(Interlocked.Increment(ref lastHandle));
            obj.ObjectId = id;
            obj.Database = this;
            obj.OwnerId = owner?.ObjectId ?? ObjectId.Null;
            objects.Add(id, obj);
            return id;
        }

        internal void RemoveObject(DBObject obj)
        {
            if (!obj.OwnerId.IsNull)
            {
                GetObjectById(obj.OwnerId)?.RemoveEntry(obj.ObjectId);
            }

            objects.Remove(obj.ObjectId);
            obj.ObjectId = ObjectId.Null;
            obj.OwnerId = ObjectId.Null;
            obj.Database = null;
        }

        private ObjectId AddRecord(ObjectId tableId, SymbolTableRecord record)
        {
            var table = (SymbolTable)GetObjectById(tableId);
            table.IsWriteEnabled = true;
            return table.Add(record);
        }
    }
}
