/*
 * A disposable writer of raw bytes, each tagged with a source id and a system timestamp. Output
 * data is taken as a slice given by index and count.
 */
using System;
using ElleVo.Common.Interfaces;

namespace ElleVo.IODevice
{
    public interface IRawFileWriter : IDisposable
    {
        void AddInputData(Guid sourceId, TimeSpan sysTimestamp, byte[] data);

        void AddOutputData(Guid sourceId, TimeSpan sysTimestamp, byte[] data, int index, int count);
    }
}
