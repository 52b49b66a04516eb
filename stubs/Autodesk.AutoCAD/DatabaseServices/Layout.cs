// Stand-in for Autodesk AutoCAD (a CAD host): a layout (a sheet), tied to its paper space block.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Layout : DBObject
    {
        public string LayoutName { get; set; }

        public ObjectId BlockTableRecordId { get; private set; }

        /// <summary>
        /// Enters the layout in the database's layout dictionary under its name and ties it to the
        /// block record.
        /// </summary>
        public void AddToLayoutDictionary(Database database, ObjectId blockTableRecordId)
        {
            var dictionary = (DBDictionary)database.GetObjectById(database.LayoutDictionaryId);
            var wasWriteEnabled = dictionary.IsWriteEnabled;
            dictionary.IsWriteEnabled = true;
            dictionary.SetAt(LayoutName, this);
            dictionary.IsWriteEnabled = wasWriteEnabled;

            BlockTableRecordId = blockTableRecordId;
            ((BlockTableRecord)database.GetObjectById(blockTableRecordId)).LayoutId = ObjectId;
        }

        public override string ToString() => $"LAYOUT\t{LayoutName}";
    }
}
