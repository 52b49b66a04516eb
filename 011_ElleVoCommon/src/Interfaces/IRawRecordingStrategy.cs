/*
 * A disposable, XML-serializable raw recording setup with an on/off switch and a RawFileFormat.
 */
using System;

namespace ElleVo.Common.Interfaces
{
    public interface IRawRecordingStrategy : IDisposable, IXSerializable
    {
        bool IsEnabled { get; set; }
        RawFileFormat Format { get; }
    }
}
