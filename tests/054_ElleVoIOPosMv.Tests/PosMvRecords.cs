using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using ElleVo.IO.PosMv.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.PosMv.Tests
{
    /// <summary>
    /// Builds POS MV $GRP records as the unit sends them: "$GRP", group id, byte count, the 26-byte
    /// time/distance block, the group fields, a pad to a 4-byte boundary, the word checksum and "$#".
    /// </summary>
    internal static class PosMvRecords
    {
        public const byte Time1Utc = (byte)TimeType.UTC;

        public static byte[] Record(ushort groupId, Action<BinaryWriter> fields, double time1 = 0, byte timeTypes = Time1Utc)
        {
            var body = new MemoryStream();
            using (var w = new BinaryWriter(body))
            {
                fields(w);
            }
            var fieldBytes = body.ToArray();
            int pad = (4 - (fieldBytes.Length + 2) % 4) % 4;
            int byteCount = 26 + fieldBytes.Length + pad + 4;

            var record = new MemoryStream();
            using (var w = new BinaryWriter(record))
            {
                w.Write(Encoding.ASCII.GetBytes("$GRP"));
                w.Write(groupId);
                w.Write((ushort)byteCount);
                w.Write(time1);
                w.Write(0.0);              // time 2
                w.Write(0.0);              // distance tag
                w.Write(timeTypes);
                w.Write((byte)0);          // distance type
                w.Write(fieldBytes);
                w.Write(new byte[pad]);
                w.Write((short)0);         // checksum, set below
                w.Write(Encoding.ASCII.GetBytes("$#"));
            }

            var bytes = record.ToArray();
            // The checksum word makes the sum of all 16-bit words of the record zero.
            short sum = 0;
            for (int i = 0; i < bytes.Length; i += 2)
                sum += BitConverter.ToInt16(bytes, i);
            BitConverter.GetBytes((short)-sum).CopyTo(bytes, bytes.Length - 4);
            return bytes;
        }

        /// <summary>
        /// The device's settings as the strategies read them. Config's constructor takes WGS84's
        /// code from Geodesy.Instance (the geodetic database, not set up in the tests), so the
        /// object is made without it and given the settings the strategies use.
        /// </summary>
        public sealed class Parent : IHaveConfig
        {
            public Parent()
            {
                Config = (Config)FormatterServices.GetUninitializedObject(typeof(Config));
                Config.UseChecksum = true;
                Config.UseMessageTime = false;
                Config.CrsCode = 4326;
            }

            public Config Config { get; }
            public Guid Id { get; } = Guid.NewGuid();
            public string Name => "POS MV";
            public string Description => "POS MV";
        }

        public static DataSource<T> Source<T>(DataSource root, string name) where T : Observation =>
            root.All.OfType<DataSource<T>>().Single(d => d.Name == name);
    }
}
