// Stand-in for Autodesk AutoCAD (a CAD host): a block: model space, a paper space or a block definition. It owns its
// entities, in the order appended.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";

        public const string PaperSpace = "*Paper_Space";

        private readonly List<ObjectId> entityIds = new List<ObjectId>();

        public XrefStatus XrefStatus { get; set; } = XrefStatus.NotAnXref;

        public ObjectId LayoutId { get; internal set; }

        /// <summary>
        /// Makes the entity part of this block. As in AutoCAD, an entity whose layer is not set yet
        /// takes the database's current layer. The block must be open for write.
        /// </summary>
        public ObjectId AppendEntity(Entity entity)
        {
            AssertWriteEnabled();
            if (!entity.ObjectId.IsNull)
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "The entity is already in a database.");
            }

            if (entity.LayerId.IsNull)
            {
                entity.LayerId = Database.Clayer;
            }

            var id = Database.AddObject(entity, this);
            entityIds.Add(id);
            return id;
        }

        internal override void RemoveEntry(ObjectId id)
        {
            entityIds.Remove(id);
        }

        public IEnumerator<ObjectId> GetEnumerator() => entityIds.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => $"BLOCK\t{Name}";
    }
}
