// Stand-in for Autodesk AutoCAD (a CAD host): the id of an object in a drawing database; ids are unique within the process.
using System;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct ObjectId : IEquatable<ObjectId>
    {
        internal ObjectId(long handle)
        {
            Handle = handle;
        }

        public static ObjectId Null => default(ObjectId);

        public long Handle { get; }

        public bool IsNull => Handle == 0;

        public bool Equals(ObjectId other) => Handle == other.Handle;

        public override bool Equals(object obj) => obj is ObjectId other && Equals(other);

        public override int GetHashCode() => Handle.GetHashCode();

        public static bool operator ==(ObjectId a, ObjectId b) => a.Handle == b.Handle;

        public static bool operator !=(ObjectId a, ObjectId b) => a.Handle != b.Handle;

        public override string ToString() => $"({Handle})";
    }
}
