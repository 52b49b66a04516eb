/*
 * Holds one choice of video source (capture device, file or network address) with its line,
 * resolution, frame size and custom parameters, and turns that choice into a playback wrapper.
 * Settings can be copied from another instance, written to XML and read back. Static helpers open
 * a short-lived LiveWrapper to list the video devices, the line inputs of a device and its input
 * resolutions, for filling selection lists. Listeners learn of edits only when NotifyConfigChanged
 * is called, because the property setters raise no event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using static MFORMATSLib.eMFDeviceType;

namespace ElleVo.Video
{
    internal class MediaSelectionConfig : IEquatable<MediaSelectionConfig>, IXSerializable, IConfigChanged
    {
        /// <summary>
        /// Defaults describe a device source at index 0 with no line selected; -1 matches the
        /// "None" entry that GetDeviceLineSettings yields first.
        /// </summary>
        public MediaSelectionConfig()
        {
            SelectedInput = "0";
            SelectedInputIndex = 0;
            VideoFile = string.Empty;
            NetworkAddress = string.Empty;

            Source = MediaSource.Device;
            ResolutionSetting = 0;
            LineSetting = -1;
            FrameHeight = 480; // NTSC default
            FrameWidth = 640; // NTSC default
            CustomParameters = string.Empty;
        }

        /// <summary>
        /// The chained this() sets the defaults first, and UpdateFrom then overwrites them. The
        /// time the copy takes is written to the trace.
        /// </summary>
        public MediaSelectionConfig(MediaSelectionConfig other) : this()
        {
            var sw = new Stopwatch();
            sw.Start();
            UpdateFrom(other);
            sw.Stop();
            Trace.WriteLine(string.Format("Create Media Selection in {0:F1} seconds", sw.Elapsed.TotalSeconds));
        }

        /// <summary>
        /// Copies every setting except DeviceIndex. A null other throws a NullReferenceException on
        /// the first line.
        /// </summary>
        public void UpdateFrom(MediaSelectionConfig other)
        {
            SelectedInput = other.SelectedInput;
            SelectedInputIndex = other.SelectedInputIndex;
            VideoFile = other.VideoFile;
            NetworkAddress = other.NetworkAddress;
            ResolutionSetting = other.ResolutionSetting;
            LineSetting = other.LineSetting;
            Source = other.Source;
            FrameHeight = other.FrameHeight;
            FrameWidth = other.FrameWidth;
            CustomParameters = other.CustomParameters;
        }

        /// <summary>
        /// Null frame sizes are left out rather than written as empty elements, so FromXElement
        /// reads them back as null.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var e = new XElement(name);
            e.Add(new XElement("SelectedInput", SelectedInput));
            e.Add(new XElement("SelectedInputIndex", SelectedInputIndex));
            e.Add(new XElement("VideoFile", VideoFile));
            e.Add(new XElement("NetworkAddress", NetworkAddress));
            e.Add(new XElement("ResolutionSetting", ResolutionSetting));
            e.Add(new XElement("LineSetting", LineSetting));
            e.Add(new XElement("Source", Source));
            e.Add(new XElement("CustomParameters", CustomParameters));
            if (FrameHeight.HasValue)
            {
                e.Add(new XElement("FrameHeight", FrameHeight));
            }
            if (FrameWidth.HasValue)
            {
                e.Add(new XElement("FrameWidth", FrameWidth));
            }
            return e;
        }

        /// <summary>
        /// A null element leaves every setting unchanged. For most fields a missing child keeps the
        /// current value.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }
            SelectedInput = (string)element.Element("SelectedInput") ?? SelectedInput;
            SelectedInputIndex = (int?)element.Element("SelectedInputIndex") ?? SelectedInputIndex;
            VideoFile = (string)element.Element("VideoFile") ?? VideoFile;
            NetworkAddress = (string)element.Element("NetworkAddress") ?? NetworkAddress;
            ResolutionSetting = (int?)element.Element("ResolutionSetting") ?? ResolutionSetting;
            LineSetting = (int?)element.Element("LineSetting") ?? LineSetting;
            Source = element.GetElementValue("Source", Source);
            // Unlike the fields above, a missing FrameHeight or FrameWidth becomes null instead of
            // keeping the current value, which round-trips the case where ToXElement left it out.
            FrameHeight = (int?)element.Element("FrameHeight");
            FrameWidth = (int?)element.Element("FrameWidth");
            // A missing CustomParameters element resets the value to empty rather than keeping the
            // current value.
            CustomParameters = (string)element.Element("CustomParameters")??string.Empty;
        }

        public string SelectedInput { get; set; }
        public int SelectedInputIndex { get; set; }
        public string VideoFile { get; set; }
        public string NetworkAddress { get; set; }
        public int DeviceIndex { get; set; }
        public int ResolutionSetting { get; set; }
        public int LineSetting { get; set; }
        public MediaSource Source { get; set; }
        public string CustomParameters { get; set; }
        public int? FrameHeight { get; set; }
        public int? FrameWidth { get; set; }
        /// <summary>
        /// Any exception thrown while reading the two sizes is written to the trace and not passed
        /// on, so a failed read can leave only FrameHeight updated.
        /// </summary>
        public void UpdateFrameSize(MFORMATSLib.M_VID_PROPS vidProps)
        {
            try
            {
                FrameHeight = vidProps.nHeight;
                FrameWidth = vidProps.nWidth;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Error updating frame size: " + ex.Message);
            }
        }

        /// <summary>
        /// This is an iterator, so no device work runs until the result is enumerated. The
        /// LiveWrapper is disposed when enumeration ends or the enumerator is disposed, and the
        /// timing line is traced only if enumeration reaches the end. Each item pairs a format
        /// index with its description. For example, three input formats yield (0, …), (1, …) and
        /// (2, …).
        /// </summary>
        public static IEnumerable<TupleEx<int, string>> GetDeviceResolutionSettings(int selectedInputIndex, int selectedLine)
        {
            if (selectedInputIndex == -1)
            {
                yield break;
            }
            using (var liveWrapper = new LiveWrapper())
            {
                var sw = new Stopwatch();
                sw.Start();
                liveWrapper.Live.DeviceSet(eMFDT_Video, selectedInputIndex, string.Empty);
                // A negative line, such as the -1 "None" choice, skips selecting a line input, so
                // the device's current line is used when formats are counted.
                if (selectedLine >= 0)
                {
                    liveWrapper.Live.PropsOptionSetByIndex("line-in", selectedLine);
                }
                int count;
                liveWrapper.Live.FormatVideoGetCount(MFORMATSLib.eMFormatType.eMFT_Input, out count);
                if (count > 0)
                {
                    for (var i = 0; i < count; i++)
                    {
                        string result;
                        MFORMATSLib.M_VID_PROPS props;
                        liveWrapper.Live.FormatVideoGetByIndex(MFORMATSLib.eMFormatType.eMFT_Input, i, out props, out result);
                        yield return TupleEx.Create(i, result);
                    }
                }
                sw.Stop();
                Trace.WriteLine(string.Format("Get Resolution Settings in {0:F1} seconds", sw.Elapsed.TotalSeconds));
            }
        }

        /// <summary>
        /// This is a deferred iterator like GetDeviceResolutionSettings. The first item is always
        /// (-1, "None"), and the device's line inputs follow with indices starting at 0, so the
        /// index can be stored directly in LineSetting.
        /// </summary>
        public static IEnumerable<TupleEx<int, string>> GetDeviceLineSettings(int selectedInputIndex)
        {
            if (selectedInputIndex == -1)
            {
                yield break;
            }
            using (var liveWrapper = new LiveWrapper())
            {
                var sw = new Stopwatch();
                sw.Start();
                liveWrapper.Live.DeviceSet(eMFDT_Video, selectedInputIndex, string.Empty);
                yield return TupleEx.Create(-1, "None");
                int lCount;
                liveWrapper.Live.PropsOptionGetCount("line-in", out lCount);
                if (lCount > 0)
                {
                    for (var i = 0; i < lCount; i++)
                    {
                        string option;
                        string label;
                        liveWrapper.Live.PropsOptionGetByIndex("line-in", i, out option, out label);
                        yield return TupleEx.Create(i, label);
                    }
                }
                sw.Stop();
                Trace.WriteLine(string.Format("Get Line Settings in {0:F1} seconds", sw.Elapsed.TotalSeconds));
            }
        }

        /// <summary>
        /// The list is built eagerly inside one LiveWrapper. Any exception is swallowed, and the
        /// names gathered up to that point are returned, so a failure gives a partial or empty list
        /// rather than an error.
        /// </summary>
        public static IEnumerable<string> GetLiveDevices()
        {
            var devices = new List<string>();
            try
            {
                using (var device = new LiveWrapper())
                {
                    int count;
                    device.Live.DeviceGetCount(eMFDT_Video, out count);
                    if (count > 0)
                    {
                        for (var i = 0; i < count; i++)
                        {
                            string device_name;
                            int device_fps;
                            device.Live.DeviceGetByIndex(eMFDT_Video, i, out device_name, out device_fps);
                            devices.Add(device_name);
                        }
                    }
                }
            }
            catch { }
            return devices;
        }

        /// <summary>
        /// Only the field that belongs to Source is passed as the source string. For example, a
        /// Device source with SelectedInputIndex 2 passes "2", and SelectedInput is not used.
        /// </summary>
        public IPlaybackWrapper GetPlaybackWrapper()
        {
            string source;
            switch (Source)
            {
                case MediaSource.Device:
                    source = SelectedInputIndex.ToString();
                    break;
                case MediaSource.File:
                    source = VideoFile;
                    break;
                case MediaSource.Network:
                    source = NetworkAddress;
                    break;
                default:
                    // Reached only for a MediaSource value outside the three handled cases.
                    throw new ArgumentOutOfRangeException();
            }

            return PlaybackWrapperFactory.Create(source, Source, LineSetting, ResolutionSetting, CustomParameters);
        }

        public event EventHandler<EventArgs> ConfigChanged;
        /// <summary>
        /// The null-conditional call makes this a no-op when nothing is subscribed.
        /// </summary>
        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        #region Equality Comparers

        /// <summary>
        /// DeviceIndex takes no part in the comparison, and strings are compared by exact ordinal
        /// value.
        /// </summary>
        public bool Equals(MediaSelectionConfig other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return
                string.Equals(SelectedInput, other.SelectedInput) &&
                SelectedInputIndex == other.SelectedInputIndex &&
                string.Equals(VideoFile, other.VideoFile) &&
                string.Equals(NetworkAddress, other.NetworkAddress) &&
                string.Equals(CustomParameters, other.CustomParameters) &&
                ResolutionSetting == other.ResolutionSetting &&
                LineSetting == other.LineSetting &&
                FrameHeight == other.FrameHeight &&
                FrameWidth == other.FrameWidth &&
                Source == other.Source;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check stops an instance of a derived class from comparing equal to a
            // base instance.
            if (obj.GetType() != GetType()) return false;
            return Equals((MediaSelectionConfig)obj);
        }

        /// <summary>
        /// SelectedInputIndex and CustomParameters are left out of the hash. Equal configs still
        /// hash equally, because both fields take part in Equals. Null strings and null frame sizes
        /// add 0. The 397 multiplier wraps in the unchecked block instead of throwing on overflow.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (SelectedInput != null ? SelectedInput.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (VideoFile != null ? VideoFile.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (NetworkAddress != null ? NetworkAddress.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ ResolutionSetting;
                hashCode = (hashCode * 397) ^ LineSetting;
                hashCode = (hashCode * 397) ^ (int)Source;
                hashCode = (hashCode * 397) ^ FrameHeight.GetHashCode();
                hashCode = (hashCode * 397) ^ FrameWidth.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// object.Equals handles nulls before calling the virtual Equals, so two null operands are
        /// equal and one null operand is not equal.
        /// </summary>
        public static bool operator ==(MediaSelectionConfig left, MediaSelectionConfig right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(MediaSelectionConfig left, MediaSelectionConfig right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
