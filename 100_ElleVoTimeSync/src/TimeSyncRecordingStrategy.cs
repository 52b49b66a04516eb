/*
 * Contract for writers of time-sync records, plus the recording formats.
 */
namespace ElleVo.TimeSync;

public interface ITimeSyncRecordingStrategy : IDisposable
{
    void Write(TimeSpan SystemTime, DateTime sysToUctOffset, TimeSpan jitter);
}

public enum RecordingType
{
    None,
    Ascii,
    Binary,
}
