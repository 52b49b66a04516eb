using System.IO;
using System.Text;
using ElleVo.Common;
using ElleVo.Common.Time;

namespace ElleVo.TimeSync;

/// <summary>
/// Creates the recorder of the system-to-UTC offset that the configuration asks for. Files go to
/// LocalDataProjectFolder/TimeSync/yyyy-MM-dd/HHmmss.ext.
/// </summary>
public static class RecordingStrategyFactory
{
    internal const string TimeSyncFolder = "TimeSync";

    public static ITimeSyncRecordingStrategy Create(RecordingType recordingType)
    {
        var folder = Path.Combine(Config.LocalDataProjectFolder ?? string.Empty, TimeSyncFolder);
        switch (recordingType)
        {
            case RecordingType.Ascii:
                return new AsciiRecordingStrategy(folder);
            case RecordingType.Binary:
                return new BinaryRecordingStrategy(folder);
            default:
                return new NoRecordingStrategy();
        }
    }
}

/// <summary>
/// Records nothing.
/// </summary>
public sealed class NoRecordingStrategy : ITimeSyncRecordingStrategy
{
    public void Write(TimeSpan SystemTime, DateTime sysToUctOffset, TimeSpan jitter)
    {
    }

    public void Dispose()
    {
    }
}

/// <summary>
/// Base of the file recorders: the file is opened on the first write, named by the UTC time.
/// </summary>
public abstract class FileRecordingStrategy : ITimeSyncRecordingStrategy
{
    private readonly string folder;
    private Stream stream;

    protected FileRecordingStrategy(string folder)
    {
        this.folder = folder;
    }

    protected abstract string Extension { get; }

    protected abstract void Write(Stream stream, TimeSpan systemTime, DateTime sysToUtcOffset, TimeSpan jitter);

    public void Write(TimeSpan SystemTime, DateTime sysToUctOffset, TimeSpan jitter)
    {
        if (stream == null)
        {
            var now = TimeController.UtcNow;
            var dir = Path.Combine(folder, now.ToString("yyyy-MM-dd"));
            Directory.CreateDirectory(dir);
            var fileName = Path.Combine(dir, now.ToString("HHmmss") + Extension);
            stream = new FileStream(fileName, FileMode.Append, FileAccess.Write, FileShare.Read);
        }

        Write(stream, SystemTime, sysToUctOffset, jitter);
        stream.Flush();
    }

    public void Dispose()
    {
        stream?.Dispose();
        stream = null;
    }
}

/// <summary>
/// One text line a record: system time, system-to-UTC offset (ISO 8601) and jitter in seconds.
/// </summary>
public sealed class AsciiRecordingStrategy : FileRecordingStrategy
{
    public AsciiRecordingStrategy(string folder) : base(folder)
    {
    }

    protected override string Extension => ".txt";

    protected override void Write(Stream stream, TimeSpan systemTime, DateTime sysToUtcOffset, TimeSpan jitter)
    {
        var line = FormattableString.Invariant($"{systemTime:c},{sysToUtcOffset:O},{jitter.TotalSeconds:F7}\r\n");
        var bytes = Encoding.ASCII.GetBytes(line);
        stream.Write(bytes, 0, bytes.Length);
    }
}

/// <summary>
/// One 24-byte record: system time, system-to-UTC offset and jitter, each as 64-bit ticks
/// (little-endian).
/// </summary>
public sealed class BinaryRecordingStrategy : FileRecordingStrategy
{
    public BinaryRecordingStrategy(string folder) : base(folder)
    {
    }

    protected override string Extension => ".bin";

    protected override void Write(Stream stream, TimeSpan systemTime, DateTime sysToUtcOffset, TimeSpan jitter)
    {
        var writer = new BinaryWriter(stream);
        writer.Write(systemTime.Ticks);
        writer.Write(sysToUtcOffset.Ticks);
        writer.Write(jitter.Ticks);
        writer.Flush();
    }
}
