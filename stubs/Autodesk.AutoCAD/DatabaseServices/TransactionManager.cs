// Stand-in for Autodesk AutoCAD (a CAD host): starts transactions on a drawing database.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class TransactionManager
    {
        private readonly Database database;

        internal TransactionManager(Database database)
        {
            this.database = database;
        }

        public Transaction StartTransaction()
        {
            return new Transaction(database);
        }
    }
}
