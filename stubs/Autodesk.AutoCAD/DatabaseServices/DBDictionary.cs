// Stand-in for Autodesk AutoCAD (a CAD host): a dictionary of named objects (such as the layouts of a drawing).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class DBDictionary : DBObject, IEnumerable<KeyValuePair<string, ObjectId>>
    {
        private readonly List<KeyValuePair<string, ObjectId>> entries = new List<KeyValuePair<string, ObjectId>>();

        public bool Contains(string entryName) => entries.Any(e => string.Equals(e.Key, entryName, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Adds the object under the name, making it part of the database when it is not yet.
        /// </summary>
        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            AssertWriteEnabled();
            var id = newValue.ObjectId.IsNull ? Database.AddObject(newValue, this) : newValue.ObjectId;
            entries.RemoveAll(e => string.Equals(e.Key, searchKey, StringComparison.OrdinalIgnoreCase));
            entries.Add(new KeyValuePair<string, ObjectId>(searchKey, id));
            return id;
        }

        internal override void RemoveEntry(ObjectId id)
        {
            entries.RemoveAll(e => e.Value == id);
        }

        public IEnumerator<KeyValuePair<string, ObjectId>> GetEnumerator() => entries.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
