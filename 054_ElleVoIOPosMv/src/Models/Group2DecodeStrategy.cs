/*
 * Recognises error records by group code and wraps each one in a Group2 on Decode, which returns
 * true without publishing. The source created here gets no children, and Group1DecodeStrategy
 * reads such records only from the bytes passed to its SetGroup2Data.
 */
using System;
using System.Buffers.Binary;
using ElleVo.NavViewCore.Observations;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;

namespace ElleVo.IO.PosMv.Models
{
    internal class Group2DecodeStrategy
    {
        public const ushort GroupCode = 2;

        public Group2DecodeStrategy(IHaveConfig parent)
        {
            _parent = parent;

            DataSource = DataSourceFactory.Create(UniqueName.CreateForNamespace(parent.Id, "Group 2"));
        }

        public DataSource DataSource { get; }

        #region IDecodeStrategy<Packet> implementation

        public bool ThisIsMe(ReadOnlySpan<byte> data)
        {
            // Group code 2 is read as bytes 02 00 at offset 4 of the raw record.
            var groupCode = BinaryPrimitives.ReadUInt16LittleEndian(data.Slice(4));
            return groupCode == GroupCode;
        }

        public bool Decode(TimeSpan systemTime, ReadOnlySpan<byte> data)
        {
            var packet = new Packet(data);
            var group = new Group2(packet);
            var sysTime = TimeController.SystemFromUtc(group.Packet.MessageUtcTime);
            if (!_parent.Config.UseMessageTime) sysTime = systemTime;
            return true;
        }

        #endregion

        #region Private Member

        private readonly IHaveConfig _parent;

        #endregion
    }
}
