/*
 * Recognises IIN solution-status records, decodes each one into a Group20 and emits a time
 * sentence built from its message UTC through the inherited NotifyNewDataSentence. The XML hooks
 * store nothing: ToXElement returns an empty element with the given name, and FromXElement ignores
 * its input.
 */
using System;
using System.Buffers.Binary;
using System.Xml.Linq;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations.DataSentences;
using Microsoft.Extensions.Logging;

namespace ElleVo.IO.PosMv.Models
{
    internal class Group20DecodeStrategy : DataSentenceStrategy
    {
        public const ushort GroupCode = 20;

        public Group20DecodeStrategy(IHaveConfig parent, ILogger logger) : base(parent.Id, "20-IIN-Solution-Status", "20-IIN-Solution-Status", typeof(TimeDataSentence))
        {
            _parent = parent;
        }

        public override XElement ToXElement(XName name)
        {
            return new XElement(name);
        }

        public override void FromXElement(XElement xElement)
        {
            return;
        }

        #region IDecodeStrategy<Packet> implementation
        public bool ThisIsMe(ReadOnlySpan<byte> data)
        {
            // Group code 20 arrives as bytes 14 00 at offset 4 of the raw record.
            var groupCode = BinaryPrimitives.ReadUInt16LittleEndian(data.Slice(4));
            return groupCode == GroupCode;
        }

        public bool Decode(TimeSpan systemTime, ReadOnlySpan<byte> data)
        {
            var packet = new Packet(data);
            var group = new Group20(packet);
            var sysTime = TimeController.SystemFromUtc(group.MessageUtcTime);
            if (!_parent.Config.UseMessageTime) sysTime = systemTime;

            // The sentence gets systemTime as the caller passed it, and Decode returns true once
            // the payload has been parsed.
            var timeDataSentence = group.GetTimeDataSentence(systemTime);
            NotifyNewDataSentence(timeDataSentence);

            return true;
        }

        #endregion

        #region Private Member

        private readonly IHaveConfig _parent;

        #endregion
    }
}
