/*
 * Holds video data in three shapes: Frame wraps a managed byte array, and QrResult pairs text with
 * image bytes. FrameRef is a disposable base whose subclasses expose native pixel memory, with its
 * height, width, bytes per row and a UTC capture time.
 */
namespace ElleVo.Common.VideoCommon
{
    public class Frame
    {
        public Frame(byte[] data)
        {
            this.Data = data;
        }

        public byte[] Data { get; }
    }

    public class QrResult
    {
        public string Text { get; set; }
        public byte[] Image { get; set; }
    }

    public abstract class FrameRef : System.IDisposable
    {
        public FrameRef(System.DateTime utcTimeStamp)
        {
            this.UtcTimeStamp = utcTimeStamp;
        }

        public System.DateTime UtcTimeStamp { get; }

        public int Height { get; protected set; }

        public int Width { get; protected set; }

        public int BytesPerRow { get; protected set; }

        public abstract System.IntPtr GetData();

        public abstract void Dispose();
    }
}
