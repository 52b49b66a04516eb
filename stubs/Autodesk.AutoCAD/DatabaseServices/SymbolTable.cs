// Stand-in for Autodesk AutoCAD (a CAD host): a symbol table: named records, looked up by name without regard to case,
// enumerated as ids in the order they were added.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class SymbolTable : DBObject, IEnumerable<ObjectId>
    {
        private readonly List<ObjectId> ids = new List<ObjectId>();

        public ObjectId this[string key]
        {
            get
            {
                var id = Find(key);
                if (id.IsNull)
                {
                    throw new Runtime.Exception(Runtime.ErrorStatus.KeyNotFound, $"No record '{key}'.");
                }

                return id;
            }
        }

        public bool Has(string key) => !Find(key).IsNull;

        /// <summary>
        /// Adds the record, which needs a valid name not yet in the table; the table must be open
        /// for write.
        /// </summary>
        public ObjectId Add(SymbolTableRecord value)
        {
            AssertWriteEnabled();
            // A leading '*' marks AutoCAD's own records (*Model_Space, *Paper_Space).
            if (string.IsNullOrEmpty(value.Name) || value.Name.IndexOfAny(InvalidNameChars, value.Name[0] == '*' ? 1 : 0) >= 0)
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, $"Invalid symbol name '{value.Name}'.");
            }

            if (Has(value.Name))
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.DuplicateRecordName, value.Name);
            }

            var id = Database.AddObject(value, this);
            ids.Add(id);
            return id;
        }

        internal override void RemoveEntry(ObjectId id)
        {
            ids.Remove(id);
        }

        public IEnumerator<ObjectId> GetEnumerator() => ids.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private static readonly char[] InvalidNameChars = "<>/\\\":;?*|,=`".ToCharArray();

        private ObjectId Find(string key)
        {
            return ids.FirstOrDefault(id => string.Equals(((SymbolTableRecord)Database.GetObjectById(id)).Name, key, StringComparison.OrdinalIgnoreCase));
        }
    }
}
