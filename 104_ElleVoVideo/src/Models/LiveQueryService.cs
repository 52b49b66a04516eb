/*
 * Wraps one MFLiveClass COM object to list video capture devices, select one, list and set its
 * "line-in" options, and list its input video formats. Each Get method asks the object for a
 * count, then fetches each entry by position and stores that position as Index in the returned
 * model. SelectLiveDevice and SetInputLine pass that Index back to the object. Dispose closes the
 * device, closes the object and releases the COM reference, so the instance cannot be used after
 * it.
 */
using MFORMATSLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace ElleVo.Video.Models
{
    class LiveQueryService : IDisposable
    {
        readonly MFLiveClass liveSource;

        public LiveQueryService()
        {
            liveSource = new MFLiveClass();
        }

        public IReadOnlyList<LiveDevice> GetLiveDevices()
        {
            liveSource.DeviceGetCount(eMFDeviceType.eMFDT_Video, out int videoDeviceCount);
            var devices = new List<LiveDevice>(videoDeviceCount);

            for (int i = 0; i < videoDeviceCount; i++)
            {
                liveSource.DeviceGetByIndex(eMFDeviceType.eMFDT_Video, i, out string name, out int isBusy);
                // The library reports busy as an int, and only exactly 1 becomes true.
                devices.Add(new LiveDevice { Index = i, Name = name, IsBusy = isBusy == 1 });
            }

            return devices;
        }

        public void SelectLiveDevice(LiveDevice liveDevice)
        {
            // A null selection is ignored and the current device stays set.
            if (liveDevice == null) return;

            // The device is chosen by the position recorded when GetLiveDevices enumerated it, so
            // the LiveDevice should come from that list.
            liveSource.DeviceSet(eMFDeviceType.eMFDT_Video, liveDevice.Index, "");
        }

        public void SetInputLine(LiveInputLine inputLine)
        {
            if (inputLine == null) return;

            liveSource.PropsOptionSetByIndex("line-in", inputLine.Index);
        }

        public IReadOnlyList<LiveInputLine> GetInputLines()
        {
            liveSource.PropsOptionGetCount("line-in", out int count);
            var inputLines = new List<LiveInputLine>(count);

            for (int i = 0; i < count; i++)
            {
                liveSource.PropsOptionGetByIndex("line-in", i, out string name, out string desc);
                inputLines.Add(new LiveInputLine { Index = i, Name = name, Description = desc });
            }

            return inputLines;
        }

        public IReadOnlyList<VideoFormat> GetVideoFormats()
        {
            liveSource.FormatVideoGetCount(eMFormatType.eMFT_Input, out int formatCount);
            var formats = new List<VideoFormat>(formatCount);

            for (int i = 0; i < formatCount; i++)
            {
                liveSource.FormatVideoGetByIndex(eMFormatType.eMFT_Input, i, out M_VID_PROPS props, out string name);
                formats.Add(new VideoFormat { Index = i, Name = name, VideoProps = props });
            }

            return formats;
        }

        public void Dispose()
        {
            liveSource.DeviceClose();
            liveSource.MFClose();
            // The readonly field keeps pointing at the released wrapper, so any later method call
            // on this instance fails with a COM exception.
            Marshal.ReleaseComObject(liveSource);
        }
    }
}
