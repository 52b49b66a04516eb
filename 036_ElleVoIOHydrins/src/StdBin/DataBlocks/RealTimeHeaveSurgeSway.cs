/*
 * Decodes four floats in order: heave without lever arm, then heave, surge and sway at the lever
 * arm, sixteen bytes per block.
 */
using System.IO;
using ElleVo.IO.Hydrins.StdBin.Util;

namespace ElleVo.IO.Hydrins.StdBin.DataBlocks
{
    internal class RealTimeHeaveSurgeSway
    {
        /// <summary>
        /// The slice starts at offset; only its first sixteen bytes are read, even if count is
        /// larger.
        /// </summary>
        public RealTimeHeaveSurgeSway(byte[] data, int offset, int count)
        {
            using (var br = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(br);
            }
        }

        public RealTimeHeaveSurgeSway(BigEndianReader br)
        {
            ReadFrom(br);
        }

        private void ReadFrom(BigEndianReader br)
        {
            RealTimeHeaveWoLeverArm = br.ReadSingle();
            RealTimeHeaveAtLeverArm = br.ReadSingle();
            RealTimeSurgeAtLeverArm = br.ReadSingle();
            RealTimeSwayAtLeverArm = br.ReadSingle();
        }

        public float RealTimeHeaveWoLeverArm { get; private set; }
        public float RealTimeHeaveAtLeverArm { get; private set; }
        public float RealTimeSurgeAtLeverArm { get; private set; }
        public float RealTimeSwayAtLeverArm { get; private set; }
    }
}
