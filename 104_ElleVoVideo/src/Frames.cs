using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common;
using ElleVo.Common.VideoCommon;
using MFORMATSLib;

namespace ElleVo.Video
{
  /// <summary>
  /// Contains a request to provide a frame, and waits for a frame to be provided by the video player.
  /// The frame can then be retrieved with GetFrame or GetFrameAsync.
  /// </summary>
  public class FrameRequestToken : IDisposable
  {
    /// <summary>
    /// Set by ProvideFrame on the producer thread and waited on by GetFrame or GetFrameAsync.
    /// </summary>
    private readonly AutoResetEvent waitHandle;
    private MFFrame frame;

    /// <summary>
    /// Creates a frame request token.
    /// </summary>
    /// <returns></returns>
    public static FrameRequestToken CreateFrameRequestToken()
    {
      var frameRequestToken = new FrameRequestToken();

      return frameRequestToken;
    }


    public FrameRequestToken()
    {
      waitHandle = new AutoResetEvent(false);
    }

    public Common.VideoCommon.Frame GetFrame(TimeSpan timeout)
    {
      // The request is queued before this wait starts, so a frame provided in between keeps the
      // event set and is taken here rather than lost.
      var signaled = waitHandle.WaitOne(timeout);

      if (!signaled)
      {
        return null;
      }

      if (frame == null)
      {
        return null;
      }

      // The frame is converted before its COM reference is released; the order matters.
      var frameBinary = VideoPlayer.MFrameToPngBytes(frame);

      if (frame != null)
      {
        Marshal.ReleaseComObject(frame);
      }
      // Clearing the field stops a later request from reusing a released frame.
      frame = null;
      
      return new Common.VideoCommon.Frame(frameBinary);
    }

    public async Task<Common.VideoCommon.Frame> GetFrameAsync(TimeSpan timeout)
    {
      // The timeout is converted to whole milliseconds for the async wait.
      var signaled = await AsyncWaitHandle.WaitOneAsync(waitHandle, (int) timeout.TotalMilliseconds, CancellationToken.None);

      if (frame == null)
      {
        return null;
      }

      var frameBinary = VideoPlayer.MFrameToPngBytes(frame);

      if (frame != null)
      {
        Marshal.ReleaseComObject(frame);
      }
      frame = null;

      return new Common.VideoCommon.Frame(frameBinary);
    }

    /// <summary>
    /// The token takes ownership of the frame and releases it once it has been converted.
    /// </summary>
    internal void ProvideFrame(MFFrame frame)
    {
      this.frame = frame;
      waitHandle.Set();
    }

    public void Dispose()
    {
      waitHandle?.Dispose();
    }
  }

  /// <summary>
  /// Contains a frame request from the user, and sends through a timestamp and MFFrame to be stored.
  /// The MFFrame can then be marshalled (IntPtr) in whatever way the user determines.
  /// </summary>
  public class FrameSetRequestToken : IDisposable
  {
    private readonly AutoResetEvent waitHandle;
    private DateTime timeStamp;
    private MFFrame[] frames;

    /// <summary>
    /// Creates a frame request token.
    /// </summary>
    /// <returns></returns>
    public static FrameSetRequestToken CreateFrameRequestToken()
    {
      var frameRequestToken = new FrameSetRequestToken();

      return frameRequestToken;
    }


    public FrameSetRequestToken()
    {
      waitHandle = new AutoResetEvent(false);
    }

    public FrameRef[] GetFrame(TimeSpan timeout)
    {
      var signaled = waitHandle.WaitOne(timeout);

      if (!signaled)
      {
        return null;
      }

      if (frames == null)
      {
        return null;
      }

      // One FrameRef is returned for each provided frame, in the same order.
      var frameRefs = new FrameRef[frames.Length];

      for (var i = 0; i < frames.Length; i++)
      {
        // Each source frame is cloned to RGB24 with its data and properties, then released. The
        // caller owns the clones through the returned FrameRefs.
        frames[i].MFClone(out var returnValue, eMFrameClone.MFrameCloneData | eMFrameClone.MFrameCloneProps | eMFrameClone.MFrameCloneAvPropsFields, eMFCC.MFCC_RGB24);
        Marshal.ReleaseComObject(frames[i]);
        frames[i] = null;

        returnValue.MFAVPropsGet(out var props, out var result);

        // Every ref in the set gets the one timestamp given to ProvideFrame.
        frameRefs[i] = new MFrameRef(timeStamp, returnValue, props);
      }

      return frameRefs;

    }

    internal void ProvideFrame(DateTime timeStamp, MFFrame[] frame)
    {
      this.frames = frame;
      this.timeStamp = timeStamp;
      waitHandle.Set();
    }

    public void Dispose()
    {
      waitHandle?.Dispose();
    }
  }

  /// <summary>
  /// Contains an mfFrame. This needs to be disposed from the outside.
  /// </summary>
  internal class MFrameRef : FrameRef
  {
    /// <summary>
    /// Holds the COM frame until Dispose, and GetData reads from it, so the pointer is valid only
    /// until then.
    /// </summary>
    private MFFrame frame;

    public MFrameRef(DateTime timeStamp, MFFrame frame, M_AV_PROPS props) : base(timeStamp)
    {
      this.frame = frame;

      SetProperties(props);
    }

    private void SetProperties(M_AV_PROPS props)
    {
      Height = props.vidProps.nHeight;
      Width = props.vidProps.nWidth;
      // The row length can be larger than Width times the bytes per pixel, so rows must be stepped
      // by BytesPerRow.
      BytesPerRow = props.vidProps.nRowBytes;
    }

    public override void Dispose()
    {
      Marshal.ReleaseComObject(frame);
      frame = null;
    }

    public override IntPtr GetData()
    {
      frame.MFVideoGetBytes(out _, out var pointer);
      frame.MFAVPropsGet(out var _, out var _);

      return (IntPtr) pointer;
    }


  }

}
