/*
 * Turns raw heave records into two streams of heave observations. ThisIsMe matches the group code;
 * Decode wraps the bytes, picks a timestamp and publishes to whichever child sources the status
 * bits allow. Both child sources are created in the constructor under one parent source, so they
 * exist before any Decode call.
 */
using System;
using System.Buffers.Binary;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;
using ElleVo.Common.Helpers;

namespace ElleVo.IO.PosMv.Models
{
    internal class Group111DecodeStrategy
    {
        public const ushort GroupCode = 111;

        public Group111DecodeStrategy(IHaveConfig parent)
        {
            _parent = parent;

            DataSource = DataSourceFactory.Create(UniqueName.CreateForNamespace(parent.Id, "111-Heave"));
            trueHeaveDataSource = DataSource.AddChild<HeaveObservation>("True-Heave");
            realTimeHeaveDataSource = DataSource.AddChild<HeaveObservation>("RealTime-Heave");
        }

        public DataSource DataSource { get; }

        #region IDecodeStrategy<Packet> implementation

        public bool ThisIsMe(ReadOnlySpan<byte> data)
        {
            // The group code sits at bytes 4–5 of the whole record, ahead of the payload; for
            // example, bytes 6F 00 give 111. Input shorter than 6 bytes throws here.
            var groupCode = BinaryPrimitives.ReadUInt16LittleEndian(data.Slice(4));
            return groupCode == GroupCode;
        }

        public bool Decode(TimeSpan systemTime, ReadOnlySpan<byte> data)
        {
            var packet = new Packet(data);
            var group = new Group111(packet);
            var sysTime = TimeController.SystemFromUtc(group.Packet.MessageUtcTime);
            if (!_parent.Config.UseMessageTime) sysTime = systemTime;

            // A record with neither status bit set publishes nothing, yet Decode still returns
            // true.
            if (group.TrueHeaveValid)
                trueHeaveDataSource.Publish(new HeaveObservation(sysTime, group.TrueHeave, group.TrueHeaveRms));
            if (group.RealTimeHeaveValid)
                realTimeHeaveDataSource.Publish(new HeaveObservation(sysTime, group.Heave, group.HeaveRms));

            return true;
        }

        #endregion

        #region Private Member

        private readonly IHaveConfig _parent;
        private DataSource<HeaveObservation> trueHeaveDataSource;
        private DataSource<HeaveObservation> realTimeHeaveDataSource;

        #endregion
    }
}
