/*
 * Decodes a smart heave block: an unsigned 32-bit time value followed by a float heave at the
 * lever arm, eight bytes in all.
 */
using System.IO;
using ElleVo.IO.Hydrins.StdBin.Util;

namespace ElleVo.IO.Hydrins.StdBin.DataBlocks
{
    internal class SmartHeave
    {
        public SmartHeave(BigEndianReader br)
        {
            ReadFrom(br);
        }

        public SmartHeave(byte[] data, int offset, int count)
        {
            using (var br = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(br);
            }
        }

        /// <summary>
        /// The time is read before the heave; both constructors share this single reading step.
        /// </summary>
        private void ReadFrom(BigEndianReader br)
        {
            SmartHeaveTime = br.ReadUInt32();
            SmartHeaveAtLeverArm = br.ReadSingle();
        }

        public uint SmartHeaveTime { get; private set; }
        public float SmartHeaveAtLeverArm { get; private set; }
    }
}
