/*
 * Decodes and re-encodes a fixed 32-byte time system record. It holds a time tag, a UTC message
 * time, the time since the last update, a standard deviation, a sync source, a PPS edge and six
 * counters. The constructor parses the fields at fixed offsets, FormatMessage writes them back in
 * the same order, and SyncSourceToString labels the source for display.
 */
using System;
using System.IO;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.IO.Lodestar.ViewModels;

namespace ElleVo.IO.Lodestar.Models
{
    public class TimeSystemData : DataSentence
    {
        public enum SyncSource : byte
        {
            NoSource = 0,
            LodestarRtc = 1,
            StandaloneGpzda = 2,
            StandaloneGpgga = 3,
            Zda1Pps = 4
        }

        public enum PpsEdgeValidity : byte
        {
            FallingEdge = 0,
            RisingEdge = 1
        }

        public TimeSpan SonSystemTime { get; set; }
        public DateTimeOffset MessageTimeUtc { get; set; }
        public TimeSpan TimeSinceUpdate { get; set; }
        public TimeSpan StdDev { get; set; }
        public SyncSource Source { get; set; }
        public PpsEdgeValidity PpsEdge { get; set; }
        public byte ZdaCount { get; set; }
        public byte PpsCount { get; set; }
        public byte ZdaRejCount { get; set; }
        public byte PpsRejCount { get; set; }
        public byte PpsZdaProcCount { get; set; }
        public byte FiltResetCount { get; set; }

        public TimeSystemData(TimeSpan sysTime, byte[] buffer, int offset, int count)
        {
            // Layout: a 6-byte time tag at 0, an 8-byte UTC value at 6, a 6-byte time since update
            // at 14, float seconds at 20, source and edge bytes at 24 and 25, and counters at 26
            // to 31.
            if (count != 32)
            {
                throw new FormatException();
            }

            SystemTime = sysTime;
            SonSystemTime = Utilities.ParseUint48TimeSpan(buffer, offset, count);
            var messageTicks = BitConverter.ToUInt64(buffer, offset + 6);
            // The 64-bit value counts microseconds from the Unix epoch. Multiplying by ten gives
            // 100 ns ticks, so 1000000 becomes 10000000 ticks, one second past the epoch.
            MessageTimeUtc = DateTime.SpecifyKind(new DateTime(1970, 1, 1) + TimeSpan.FromTicks((long) messageTicks*10),
                DateTimeKind.Utc);
            TimeSinceUpdate = Utilities.ParseUint48TimeSpan(buffer, offset + 14, count);
            // The standard deviation arrives as float seconds; a value of 0.001 becomes one
            // millisecond.
            StdDev = TimeSpan.FromSeconds(BitConverter.ToSingle(buffer, offset + 20));
            // The source and edge bytes are cast without range checking, so unknown values are
            // kept; SyncSourceToString shows such a source as "Unknown".
            Source = (SyncSource) buffer[offset + 24];
            PpsEdge = (PpsEdgeValidity) buffer[offset + 25];
            ZdaCount = buffer[offset + 26];
            PpsCount = buffer[offset + 27];
            ZdaRejCount = buffer[offset + 28];
            PpsRejCount = buffer[offset + 29];
            PpsZdaProcCount = buffer[offset + 30];
            FiltResetCount = buffer[offset + 31];
        }

        public TimeSystemData()
        {
        }

        public byte[] FormatMessage()
        {
            // Writes each field in the order and width that the constructor reads, with the
            // standard deviation narrowed to float seconds.
            using (var messageStream = new MemoryStream(32))
            using (var memWriter = new BinaryWriter(messageStream))
            {
                memWriter.WriteSonSystemTime(SonSystemTime);
                memWriter.WriteSonUtcTime(MessageTimeUtc);
                memWriter.WriteSonSystemTime(TimeSinceUpdate);
                memWriter.Write((float) StdDev.TotalSeconds);
                memWriter.Write((byte) Source);
                memWriter.Write((byte) PpsEdge);
                memWriter.Write(ZdaCount);
                memWriter.Write(PpsCount);
                memWriter.Write(ZdaRejCount);
                memWriter.Write(PpsRejCount);
                memWriter.Write(PpsZdaProcCount);
                memWriter.Write(FiltResetCount);
                return messageStream.ToArray();
            }
        }

        /// <summary>
        /// Falls back to "Unknown" for undefined values instead of throwing.
        /// </summary>
        public static string SyncSourceToString(SyncSource source)
        {
            switch (source)
            {
                case SyncSource.NoSource:
                    return "None";
                case SyncSource.LodestarRtc:
                    return "Internal RTC";
                case SyncSource.StandaloneGpzda:
                    return "ZDA";
                case SyncSource.StandaloneGpgga:
                    return "GGA";
                case SyncSource.Zda1Pps:
                    return "ZDA + PPS";
                default:
                    return "Unknown";
            }
        }

        public override DataSentenceViewModel ViewModel => new TimeSystemSentenceViewModel(this);
    }
}
