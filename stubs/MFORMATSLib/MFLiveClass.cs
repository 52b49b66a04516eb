// Stand-in for MFORMATSLib: MFLiveClass, the live capture source. No capture device exists here: the device list is empty and selecting a device fails.
using System;

namespace MFORMATSLib
{
    public partial class MFLiveClass : IMFSource
    {
        /// <summary>
        /// The device list is always empty here. The SDK would give the number of capture devices
        /// actually present.
        /// </summary>
        public void DeviceGetCount(eMFDeviceType deviceType, out int count)
        {
            count = 0;
        }

        public void DeviceGetByIndex(eMFDeviceType deviceType, int index, out string name, out int busy)
        {
            throw new ArgumentOutOfRangeException(nameof(index), "MFormats stand-in: there are no capture devices.");
        }

        public void DeviceSet(eMFDeviceType deviceType, int index, string parameters)
        {
            throw new NotSupportedException($"MFormats stand-in: no capture device {index} (the MFormats SDK and its devices are not available here).");
        }

        public void DeviceClose()
        {
        }

        public void MFClose()
        {
        }

        public void FormatVideoGetCount(eMFormatType formatType, out int count)
        {
            count = 0;
        }

        public void FormatVideoGetByIndex(eMFormatType formatType, int index, out M_VID_PROPS props, out string name)
        {
            throw new ArgumentOutOfRangeException(nameof(index), "MFormats stand-in: no device, so no video formats.");
        }

        public void FormatVideoSet(eMFormatType formatType, ref M_VID_PROPS props)
        {
            throw new NotSupportedException("MFormats stand-in: no capture device is selected.");
        }

        /// <summary>
        /// The frame is null at once and the timeout and hints are ignored. The SDK waits up to the
        /// timeout for a captured frame.
        /// </summary>
        public void SourceFrameGet(int timeout, out MFFrame frame, string hints = "")
        {
            frame = null;
        }

        public void SourceAVPropsGet(out M_AV_PROPS props)
        {
            props = default;
        }

        public void SourceFrameConvertedGetByTime(ref M_AV_PROPS props, double time, int timeout, out MFFrame frame, string hints)
        {
            frame = null;
        }
    }
}
