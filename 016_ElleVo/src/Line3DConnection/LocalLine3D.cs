using System;

namespace ElleVo.Line3DConnection
{
    /// <summary>
    /// Line3D entities defined locally on this in-cab system
    /// </summary>
    internal class LocalLine3D : Line3D
    {
        /// <summary>
        /// Stored with the line so loading can tell a local line from a remote one; changing the
        /// text breaks reading lines saved earlier.
        /// </summary>
        internal const string SerializationTypeName = "LocalLine3D";
        public LocalLine3D(Guid id)
            : base(id)
        {
            IsLocal = true;
        }

        internal override string GetSerializationTypeName()
        {
            return SerializationTypeName;
        }
    }
}
