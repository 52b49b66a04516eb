/*
 * Decodes fixed-size status blocks made of 32-bit words, each read in declaration order. Each
 * class can be built in one of two ways. The first wraps a slice of a byte array in a MemoryStream
 * and disposes the reader once the words are read. The second reads from a reader the caller owns
 * and advances it, so several blocks can be read one after another. The word counts differ by
 * block: two, four, three, one, one, three and one. The raw words are stored as they are read, and
 * some classes add typed views over them.
 */
using System.IO;

using ElleVo.IO.Hydrins.StdBin.Util;

namespace ElleVo.IO.Hydrins.StdBin.DataBlocks
{
    /// <summary>
    /// Two status words: SensorStatus1 is read first, then SensorStatus2.
    /// </summary>
    internal class InsAhrsSensorStatus
    {
        /// <summary>
        /// MemoryStream throws if offset plus count runs past the end of data. If count is shorter
        /// than the words being read, the stream has nothing past offset plus count to give. For
        /// example, offset 16 and count 8 exposes bytes 16 to 23, which is exactly two 32-bit
        /// words.
        /// </summary>
        public InsAhrsSensorStatus(byte[] data, int offset, int count)
        {
            using (var reader = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(reader);
            }
        }

        /// <summary>
        /// Reads from br's current position and leaves it just after the last word; br is not
        /// disposed here.
        /// </summary>
        public InsAhrsSensorStatus(BigEndianReader br)
        {
            ReadFrom(br);
        }

        /// <summary>
        /// The read order fixes the byte layout, so swapping these lines would swap the two values.
        /// </summary>
        private void ReadFrom(BigEndianReader br)
        {
            SensorStatus1 = br.ReadUInt32();
            SensorStatus2 = br.ReadUInt32();
        }

        /// <summary>
        /// Status: See InsSensorStatusTypes.Status1
        /// </summary>
        public uint SensorStatus1 { get; private set; }

        /// <summary>
        /// The cast does not check the value against the enum's defined members, so any bit pattern
        /// in the raw word passes through unchanged.
        /// </summary>
        public InsSensorStatusTypes.Status1 Status1 { get { return (InsSensorStatusTypes.Status1)SensorStatus1; } }

        /// <summary>
        /// Status: See InsSensorStatusTypes.Status2
        /// </summary>
        public uint SensorStatus2 { get; private set; }

        public InsSensorStatusTypes.Status2 Status2 { get { return (InsSensorStatusTypes.Status2)SensorStatus2; } }
    }

    /// <summary>
    /// Four algorithm status words, read in order from 1 to 4. Each has a typed enum view that is
    /// an unchecked cast of the stored word.
    /// </summary>
    internal class InsAlgorithmStatus
    {
        public InsAlgorithmStatus(byte[] data, int offset, int count)
        {
            using (var reader = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(reader);
            }
        }

        public InsAlgorithmStatus(BigEndianReader br)
        {
            ReadFrom(br);
        }

        /// <summary>
        /// The block is 16 bytes in this order, and each field takes the next four bytes.
        /// </summary>
        private void ReadFrom(BigEndianReader br)
        {
            AlgorithmStatus1 = br.ReadUInt32();
            AlgorithmStatus2 = br.ReadUInt32();
            AlgorithmStatus3 = br.ReadUInt32();
            AlgorithmStatus4 = br.ReadUInt32();
        }

        public uint AlgorithmStatus1 { get; private set; }

        public InsAlgorithmStatusTypes.Status1 Status1 { get { return (InsAlgorithmStatusTypes.Status1)AlgorithmStatus1; } }

        public uint AlgorithmStatus2 { get; private set; }

        public InsAlgorithmStatusTypes.Status2 Status2 { get { return (InsAlgorithmStatusTypes.Status2)AlgorithmStatus2; } }

        public uint AlgorithmStatus3 { get; private set; }

        public InsAlgorithmStatusTypes.Status3 Status3 { get { return (InsAlgorithmStatusTypes.Status3)AlgorithmStatus3; } }

        public uint AlgorithmStatus4 { get; private set; }

        public InsAlgorithmStatusTypes.Status4 Status4 { get { return (InsAlgorithmStatusTypes.Status4)AlgorithmStatus4; } }
    }

    /// <summary>
    /// Three system status words, exposed only as raw values with no typed view.
    /// </summary>
    internal class InsSystemStatus
    {
        public InsSystemStatus(byte[] data, int offset, int count)
        {
            using (var reader = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(reader);
            }
        }

        public InsSystemStatus(BigEndianReader br)
        {
            ReadFrom(br);
        }

        private void ReadFrom(BigEndianReader br)
        {
            SystemStatus1 = br.ReadUInt32();
            SystemStatus2 = br.ReadUInt32();
            SystemStatus3 = br.ReadUInt32();
        }

        public uint SystemStatus1 { get; private set; }

        public uint SystemStatus2 { get; private set; }

        public uint SystemStatus3 { get; private set; }
    }

    /// <summary>
    /// A single user status word.
    /// </summary>
    internal class InsUserStatus
    {
        public InsUserStatus(byte[] data, int offset, int count)
        {
            using (var reader = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(reader);
            }
        }

        public InsUserStatus(BigEndianReader br)
        {
            ReadFrom(br);
        }

        private void ReadFrom(BigEndianReader br)
        {
            UserStatus1 = br.ReadUInt32();
        }

        public uint UserStatus1 { get; private set; }
    }

    /// <summary>
    /// One raw algorithm status word, with no typed view, unlike InsAlgorithmStatus.
    /// </summary>
    internal class QuadransAlgorithmStatus
    {
        public QuadransAlgorithmStatus(byte[] data, int offset, int count)
        {
            using (var reader = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(reader);
            }
        }

        public QuadransAlgorithmStatus(BigEndianReader br)
        {
            ReadFrom(br);
        }

        private void ReadFrom(BigEndianReader br)
        {
            AlgorithmStatus1 = br.ReadUInt32();
        }

        public uint AlgorithmStatus1 { get; private set; }
    }

    /// <summary>
    /// Three raw system status words, read in the same order as InsSystemStatus.
    /// </summary>
    internal class QuadransSystemStatus
    {
        public QuadransSystemStatus(byte[] data, int offset, int count)
        {
            using (var reader = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(reader);
            }
        }

        public QuadransSystemStatus(BigEndianReader br)
        {
            ReadFrom(br);
        }

        private void ReadFrom(BigEndianReader br)
        {
            SystemStatus1 = br.ReadUInt32();
            SystemStatus2 = br.ReadUInt32();
            SystemStatus3 = br.ReadUInt32();
        }

        public uint SystemStatus1 { get; private set; }

        public uint SystemStatus2 { get; private set; }

        public uint SystemStatus3 { get; private set; }
    }

    /// <summary>
    /// A single raw user status word.
    /// </summary>
    internal class QuadransUserStatus
    {
        public QuadransUserStatus(byte[] data, int offset, int count)
        {
            using (var reader = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(reader);
            }
        }

        public QuadransUserStatus(BigEndianReader br)
        {
            ReadFrom(br);
        }

        private void ReadFrom(BigEndianReader br)
        {
            UserStatus = br.ReadUInt32();
        }

        public uint UserStatus { get; private set; }
    }
}
