/*
 * Wraps the raw bytes of a group packet as event arguments. A byte array converts into one
 * implicitly and back explicitly, and null data is rejected.
 */
using System;

namespace ElleVo.IO.PosMv.Events
{
    internal class GroupEventArgs : EventArgs
    {
        public static implicit operator GroupEventArgs(byte[] groupData) => new GroupEventArgs(groupData);

        public static explicit operator byte[](GroupEventArgs e) => e.GroupData;

        public GroupEventArgs(byte[] groupData)
        {
            GroupData = groupData ?? throw new ArgumentNullException();
        }

        public byte[] GroupData { get; }
    }
}
