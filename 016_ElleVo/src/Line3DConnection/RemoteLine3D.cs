using System;

namespace ElleVo.Line3DConnection
{
    /// <summary>
    /// Line3D entities defined remotely off this in-cab system
    /// </summary>
    internal class RemoteLine3D : Line3D
    {
        /// <summary>
        /// Stored with the line so loading can tell a remote line from a local one; changing the
        /// text breaks reading lines saved earlier.
        /// </summary>
        internal const string SerializationTypeName = "RemoteLine3D";
        public RemoteLine3D(Guid id)
            : base(id)
        {
            IsLocal = false;
        }

        internal override string GetSerializationTypeName()
        {
            return SerializationTypeName;
        }
    }
}
