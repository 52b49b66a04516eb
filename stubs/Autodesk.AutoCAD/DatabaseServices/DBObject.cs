// Stand-in for Autodesk AutoCAD (a CAD host): base of everything a drawing database holds. Objects stay in the database's
// memory; disposing one only closes it, as it does for a database-resident object in AutoCAD.
using System;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class DBObject : IDisposable
    {
        protected DBObject()
        {
            // A new object is open for write until it is closed by its transaction.
            IsWriteEnabled = true;
        }

        public ObjectId ObjectId { get; internal set; }

        public ObjectId OwnerId { get; internal set; }

        public Database Database { get; internal set; }

        /// <summary>
        /// Every object here has its (managed) body, so none is null.
        /// </summary>
        public bool IsNull => false;

        public bool IsWriteEnabled { get; internal set; }

        public void UpgradeOpen()
        {
            IsWriteEnabled = true;
        }

        public void DowngradeOpen()
        {
            IsWriteEnabled = false;
        }

        /// <summary>
        /// Containers throw the host's eNotOpenForWrite when changed while open for read.
        /// </summary>
        protected void AssertWriteEnabled()
        {
            if (!IsWriteEnabled)
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.NotOpenForWrite);
            }
        }

        /// <summary>
        /// Drops an owned entry (used when a transaction is aborted).
        /// </summary>
        internal virtual void RemoveEntry(ObjectId id)
        {
        }

        public void Dispose()
        {
        }
    }
}
