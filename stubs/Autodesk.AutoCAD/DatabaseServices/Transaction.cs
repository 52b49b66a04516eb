// Stand-in for Autodesk AutoCAD (a CAD host): a transaction over a drawing database. Objects it opens for write are closed
// again when it ends; ending it without Commit aborts it, which takes the objects it added back
// out of the database.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Transaction : IDisposable
    {
        private readonly Database database;
        private readonly List<DBObject> opened = new List<DBObject>();
        private readonly List<DBObject> created = new List<DBObject>();
        private bool ended;

        internal Transaction(Database database)
        {
            this.database = database;
        }

        public bool IsCommitted { get; private set; }

        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            EnsureActive();
            var obj = database.GetObjectById(id);
            if (obj == null)
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.KeyNotFound, $"No object {id} in the database.");
            }

            if (mode == OpenMode.ForWrite)
            {
                obj.IsWriteEnabled = true;
            }

            opened.Add(obj);
            return obj;
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            EnsureActive();
            if (obj.ObjectId.IsNull || obj.Database != database)
            {
                // The object must first be added to this database (a table, block or dictionary).
                throw new Runtime.Exception(Runtime.ErrorStatus.NoDatabase);
            }

            if (add)
            {
                created.Add(obj);
                opened.Add(obj);
            }
            else
            {
                created.Remove(obj);
            }
        }

        public void Commit()
        {
            EnsureActive();
            IsCommitted = true;
            End();
        }

        public void Abort()
        {
            EnsureActive();
            for (var i = created.Count - 1; i >= 0; i--)
            {
                database.RemoveObject(created[i]);
            }

            End();
        }

        public void Dispose()
        {
            if (!ended)
            {
                Abort();
            }
        }

        private void End()
        {
            foreach (var obj in opened)
            {
                obj.IsWriteEnabled = false;
            }

            ended = true;
        }

        private void EnsureActive()
        {
            if (ended)
            {
                throw new InvalidOperationException("The transaction has ended.");
            }
        }
    }
}
