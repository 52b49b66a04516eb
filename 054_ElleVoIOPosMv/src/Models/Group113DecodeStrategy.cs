/*
 * Recognises heave performance records by group code and, for each one, emits a time sentence
 * through the inherited NotifyNewDataSentence instead of publishing observations. The XML hooks
 * store no settings: ToXElement writes an empty element with the given name, and FromXElement
 * ignores its input.
 */
using System;
using System.Buffers.Binary;
using System.Xml.Linq;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations.DataSentences;
using Microsoft.Extensions.Logging;

namespace ElleVo.IO.PosMv.Models
{
    internal class Group113DecodeStrategy : DataSentenceStrategy
    {
        public const ushort GroupCode = 113;

        /// <summary>
        /// The last base argument is typeof(TimeDataSentence), the kind of sentence that Decode
        /// produces.
        /// </summary>
        public Group113DecodeStrategy(IHaveConfig parent, ILogger logger) : base(parent.Id, "113-Heave-And-True-Performance-Metrics", "113-Heave-And-True-Performance-Metrics", typeof(TimeDataSentence))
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
            // Reads the same 2-byte little-endian code at offset 4 as the other strategies do;
            // bytes 71 00 give 113.
            var groupCode = BinaryPrimitives.ReadUInt16LittleEndian(data.Slice(4));
            return groupCode == GroupCode;
        }

        public bool Decode(TimeSpan systemTime, ReadOnlySpan<byte> data)
        {
            var packet = new Packet(data);
            var group = new Group113(packet);
            var sysTime = TimeController.SystemFromUtc(group.Packet.MessageUtcTime);
            if (!_parent.Config.UseMessageTime) sysTime = systemTime;


            // The sentence carries systemTime exactly as the caller passed it, together with the
            // packet's message UTC.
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
