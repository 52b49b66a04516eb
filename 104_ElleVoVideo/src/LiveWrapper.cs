/*
 * Holds one COM MFLiveClass for the wrapper's lifetime, exposes it through Live, and releases its
 * runtime callable wrapper on Dispose.
 */
using System;
using System.Runtime.InteropServices;
using MFORMATSLib;

namespace ElleVo.Video
{
  /// <summary>
  /// Wrapper around the COM MFLive object
  /// </summary>
  internal class LiveWrapper : IDisposable
  {
    private MFLiveClass mflive;

    public LiveWrapper()
    {
      mflive = new MFLiveClass();
    }

    public MFLiveClass Live => mflive;

    public void Dispose()
    {
      Marshal.ReleaseComObject(mflive);
    }
  }
}
