/*
 * Turns a source description into a running media source. The factory picks a device wrapper for
 * capture devices and a reader wrapper for both file and network sources. Start opens the
 * underlying COM object, configures it and returns it as an IMFSource. Stop closes it, releases it
 * and clears the field, so Stop does nothing before Start. FrameWidth and FrameHeight on the
 * device wrapper are only meaningful after Start, which stores the chosen video properties; the
 * reader wrapper reports 0 for both.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using ElleVo.Common.VideoCommon;
using MFORMATSLib;

namespace ElleVo.Video
{
  internal static class PlaybackWrapperFactory
  {
    public static IPlaybackWrapper Create(string name, MediaSource type, int line, int format, string customParameters)
    {
      switch (type)
      {
        case MediaSource.Device:
          return new DevicePlaybackWrapper(name, line, format, customParameters);
        case MediaSource.File:
          return new FilePlaybackWrapper(name, customParameters);
        // Network sources take the same reader path as files, with the name passed to the reader
        // unchanged.
        case MediaSource.Network:
          return new FilePlaybackWrapper(name, customParameters);
        default:
          // Any other value, including an undefined integer cast to MediaSource, throws.
          throw new ArgumentOutOfRangeException("type", type, null);
      }
    }
  }

  internal class DevicePlaybackWrapper : IPlaybackWrapper
  {
    private const string LineInProp = "line-in";
    private MFLiveClass mfLiveClass;
    private readonly int format;
    private readonly int line = -1;
    private string customParams;
    private M_VID_PROPS props;

    public DevicePlaybackWrapper(string name, int line, int format, string customParameters)
    {
      Name = name;
      this.format = format;
      this.line = line;
      this.customParams = customParameters;
    }

    /// <summary>
    /// Splits on ';' and then on '=' to build the dictionary. For example, "a=1;b=2;c" gives a:1
    /// and b:2, and c is dropped because it has no '='. Anything after a second '=' is lost, so
    /// "a=1=2" gives a:1. A repeated key makes Add throw, and the catch then returns an empty
    /// dictionary, which discards all properties, not only the duplicate.
    /// </summary>
    Dictionary<string, string> GetProps(string input)
    {
      try
      {
        var props = new Dictionary<string, string>();

        if (string.IsNullOrWhiteSpace(input))
        {
          return props;
        }

        var parts = input.Split(';');

        foreach (var part in parts)
        {
          var prop = part.Split('=');

          if (prop.Length > 1)
          {
            props.Add(prop[0], prop[1]);
          }

          
        }
        return props;
      }
      catch (Exception e)
      {
        Trace.WriteLine(e.Message);
        return new Dictionary<string, string>();
      }
    }

    public IMFSource Start()
    {
      mfLiveClass = new MFLiveClass();

      // Name must parse as an integer device index; otherwise int.Parse throws out of Start.
      mfLiveClass.DeviceSet(eMFDeviceType.MF_DEVICE_TYPE_VIDEO, int.Parse(Name), "");
      var videoProps = new M_VID_PROPS();

      foreach (var prop in GetProps(customParams))
      {
        mfLiveClass.PropsSet(prop.Key, prop.Value);
      }

      TrySetLine();

      // format is an index into the device's list of video formats. The format at that index is
      // read, applied, and kept in props for FrameWidth and FrameHeight.
      mfLiveClass.FormatVideoGetByIndex(eMFormatType.MF_FORMAT_VIDEO, format, out videoProps, out _);
      mfLiveClass.FormatVideoSet(eMFormatType.MF_FORMAT_VIDEO, ref videoProps);

      props = videoProps;

      return mfLiveClass;
    }

    private void TrySetLine()
    {
      // A line of 0 or below leaves the device's current input line unchanged.
      if (line <= 0)
      {
        return;
      }
      var returnValue = -1;
      var count = 0;

      // Writes the option and reads it back, up to 10 attempts one second apart. If it never
      // matches, Start continues with whatever line is active. Success on the first attempt logs
      // 1, but after ten failures the final loop check still increments count, so the log says 11.
      while (returnValue != line && count++ < 10)
      {
        mfLiveClass.PropsOptionSetByIndex(LineInProp, line);
        mfLiveClass.PropsOptionGet(LineInProp, out returnValue, out _, out _);

        if (returnValue == line)
        {
          break;
        }

        Thread.Sleep(1000);
      }

      Trace.WriteLine($"Setting video input line to {line} took {count} attempts");
    }

    public string Name { get; }
    public int FrameWidth => props.nWidth;
    public int FrameHeight => props.nHeight;

    public void Stop()
    {
      if (mfLiveClass == null)
      {
        return;
      }
      // Errors while closing are only traced. If any step throws, mfLiveClass stays set, so a
      // later Stop tries again.
      try
      {
        mfLiveClass.DeviceClose();
        mfLiveClass.MFClose();
        Marshal.ReleaseComObject(mfLiveClass);

        mfLiveClass = null;
      }
      catch (Exception e)
      {
        Trace.WriteLine(e.Message);
      }
      
    }
  }

  internal class FilePlaybackWrapper : IPlaybackWrapper
  {
    private MFReaderClass mfReaderClass;
    private readonly string customParams;

    public FilePlaybackWrapper(string name, string customParameters)
    {
      Name = name;
      this.customParams = customParameters;
    }

    public IMFSource Start()
    {
      mfReaderClass = new MFReaderClass();
      mfReaderClass.ReaderOpen(Name, customParams);
      return mfReaderClass;
    }

    /// <summary>
    /// This path never reads video properties, so both dimensions are always 0.
    /// </summary>
    public int FrameWidth => 0;
    public int FrameHeight => 0;

    public string Name { get; }
    public void Stop()
    {
      if (mfReaderClass == null)
      {
        return;
      }
      // Unlike the device path, an exception from ReaderClose reaches the caller and leaves
      // mfReaderClass set.
      mfReaderClass.ReaderClose();

      Marshal.ReleaseComObject(mfReaderClass);

      mfReaderClass = null;
    }
  }
}
