/*
 * Holds the settings of one server channel as a bindable object and converts them to and from
 * ChannelSettingsDto for the web API. The two bitrate setters clamp into an analog or HD range
 * picked by IsHd, which is read from Id, so a setter called before Id is set uses the analog
 * range. FromDto and the copy constructor write the bitrate fields directly and keep the values as
 * received. Equality and hashing cover every stored setting including Id, and ShoreMode takes one
 * of three codes that also drive a tooltip.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.ViewModel;

namespace ElleVo.Video.Models
{
    internal class HyperboxChannel : BindableObject, IEquatable<HyperboxChannel>
    {
        private string id;
        private string shoreMode;
        private long bitRate;
        private long shoreBitRate;

        /// <summary>
        /// A null dto, shore or recording throws NullReferenceException from the initializer, and
        /// GetChannel catches that and returns null. Properties set here run after the default
        /// constructor, so SendToShore takes the DTO value instead of its true default.
        /// </summary>
        public static HyperboxChannel FromDto(ChannelSettingsDto dto)
        {
            // Both bitrates are written to their fields and skip the range clamp. Id is not
            // assigned here, so a setter would see IsHd as false and apply the standard range.
            return new HyperboxChannel
            {
                ChannelName = dto.streamname,
                SendToShore = dto.shore.enable > 0,
                shoreBitRate = dto.shore.bitrate,
                ShoreMode = dto.shore.mode,
                Record = dto.recording.enable > 0,
                bitRate = dto.bitrate,
                DeInterlace = dto.deinterlace > 0,
                Enabled = dto.enable > 0,
                TextOverlay = dto.textoverlay,
                TimeOverlay = dto.timeoverlay > 0,
                TextOverlayProps = dto.textoverlay_props,
                TimeOverlayProps = dto.timeoverlay_props,
                BoxName = dto.boxname,
                RecordingExtension = dto.recording.extension,
                MaxRecordingSize = dto.recording.max_size,
                MaxRecordingTime = dto.recording.max_time
            };
        }

        /// <summary>
        /// Id is not part of the DTO; SetChannel carries it in the URL instead. Booleans become 1
        /// or 0, and the shore bitrate is read from its field, which holds the same value the
        /// property returns.
        /// </summary>
        public static ChannelSettingsDto ToDto(HyperboxChannel item)
        {
            return new ChannelSettingsDto
            {
                streamname = item.ChannelName,
                bitrate = item.BitRate,
                deinterlace = item.DeInterlace ? 1 : 0,
                enable = item.Enabled ? 1 : 0,
                textoverlay = item.TextOverlay,
                textoverlay_props = item.TextOverlayProps,
                timeoverlay = item.TimeOverlay ? 1 : 0,
                timeoverlay_props = item.TimeOverlayProps,
                boxname = item.BoxName,
                shore = new ShoreDto { bitrate = item.shoreBitRate, enable = item.SendToShore ? 1 : 0, mode = item.ShoreMode },
                recording = new RecordingDto
                {
                    enable = item.Record ? 1 : 0,
                    extension = item.RecordingExtension,
                    max_size = item.MaxRecordingSize,
                    max_time = item.MaxRecordingTime
                }
            };
        }

        /// <summary>
        /// Starts with an empty name and SendToShore on; Id stays null and both bitrates stay 0
        /// until assigned.
        /// </summary>
        public HyperboxChannel()
        {
            ChannelName = string.Empty;
            SendToShore = true;
        }

        public HyperboxChannel(XElement element)
        {
        }

        /// <summary>
        /// Copies every setting, writing the bitrates to their fields so they are not clamped
        /// again. Id is copied last, which raises the Id and IsHd change notifications.
        /// </summary>
        public HyperboxChannel(HyperboxChannel other)
        {
            ChannelName = other.ChannelName;
            SendToShore = other.SendToShore;
            Enabled = other.Enabled;
            ShoreMode = other.ShoreMode;
            BoxName = other.BoxName;
            DeInterlace = other.DeInterlace;
            bitRate = other.bitRate;
            shoreBitRate = other.shoreBitRate;
            RecordingExtension = other.RecordingExtension;
            Record = other.Record;
            TimeOverlay = other.TimeOverlay;
            TimeOverlayProps = other.TimeOverlayProps;
            TextOverlay = other.TextOverlay;
            TextOverlayProps = other.TextOverlayProps;
            MaxRecordingTime = other.MaxRecordingTime;
            MaxRecordingSize = other.MaxRecordingSize;
            Id = other.Id;
        }

        /// <summary>
        /// IsHd is derived from Id, so both are announced here. Changing Id does not re-clamp
        /// bitrates already stored, so values outside the new range stay until the next bitrate
        /// assignment.
        /// </summary>
        public string Id
        {
            get => id;
            set
            {
                id = value;
                NotifyOfPropertyChange(nameof(Id));
                NotifyOfPropertyChange(nameof(IsHd));
            }
        }

        public bool Enabled { get; set; }

        public string BoxName { get; set; }

        public string ChannelName { get; set; }

        /// <summary>
        /// The tooltip text depends on the mode, so its change is raised along with the mode's own.
        /// </summary>
        public string ShoreMode
        {
            get => shoreMode;
            set
            {
                shoreMode = value;
                NotifyOfPropertyChange(nameof(ShoreMode));
                NotifyOfPropertyChange(nameof(ShoreModeToolTip));
            }
        }

        /// <summary>
        /// These are the three mode codes; ShoreModeOptions yields them in this order and
        /// ShoreModeToolTip maps each to readable text.
        /// </summary>
        private static string HighResolutionLowFrameRate => "HRLF";
        private static string LowResolutionHighFrameRate => "LRHF";
        private static string LowResolutionLowFrameRate => "LRLF";

        public IEnumerable<string> ShoreModeOptions
        {
            get
            {
                yield return HighResolutionLowFrameRate;
                yield return LowResolutionHighFrameRate;
                yield return LowResolutionLowFrameRate;
            }
        }

        /// <summary>
        /// Matches with ordinal, case-sensitive string equality, so a null, lower-case or unknown
        /// mode gives "invalid option".
        /// </summary>
        public string ShoreModeToolTip
        {
            get
            {
                if (ShoreMode == HighResolutionLowFrameRate)
                {
                    return "High Resolution, Low Framerate";
                }
                if (ShoreMode == LowResolutionHighFrameRate)
                {
                    return "Low Resolution, High Framerate";
                }
                if (ShoreMode == LowResolutionLowFrameRate)
                {
                    return "Low Resolution, Low Framerate";
                }
                return "invalid option";
            }
        }

        public bool SendToShore { get; set; }

        public bool DeInterlace { get; set; }

        /// <summary>
        /// Clamps into the range for the current Id. For example, with Id "Ch1-HD" a value of
        /// 100000 is stored as 200000, and with a null Id a value of 5000000 is stored as 2000000.
        /// The change is announced even when the stored value stays the same.
        /// </summary>
        public long BitRate
        {
            get => bitRate;
            set
            {
                if (IsHd)
                {
                    bitRate = MathHelpers.Clamp(value, MinHdBitrate, MaxHdBitrate);
                }
                else
                {
                    bitRate = MathHelpers.Clamp(value, MinAnalogBitrate, MaxAnalogBitrate);
                }

                NotifyOfPropertyChange(nameof(BitRate));
            }
        }

        /// <summary>
        /// Analog channels span 80000 to 2000000 and HD channels span 200000 to 10000000; both
        /// bitrate setters use these bounds.
        /// </summary>
        private static long MinAnalogBitrate => 80000;

        private static long MinHdBitrate => 200000;

        private static long MaxAnalogBitrate => 2000000;

        private static long MaxHdBitrate => 10000000;

        /// <summary>
        /// Uses the same clamp and bounds as BitRate. ToDto, Equals and GetHashCode read the field,
        /// not this property.
        /// </summary>
        public long ShoreBitRate
        {
            get => shoreBitRate;
            set
            {
                if (IsHd)
                {
                    shoreBitRate = MathHelpers.Clamp(value, MinHdBitrate, MaxHdBitrate);
                }
                else
                {
                    shoreBitRate = MathHelpers.Clamp(value, MinAnalogBitrate, MaxAnalogBitrate);
                }

                NotifyOfPropertyChange(nameof(ShoreBitRate));
            }
        }

        public bool Record { get; set; }

        public string TextOverlay { get; set; }

        public string TextOverlayProps { get; set; }

        public bool TimeOverlay { get; set; }

        public string TimeOverlayProps { get; set; }

        public string RecordingExtension { get; set; }

        public long MaxRecordingSize { get; set; }

        public int MaxRecordingTime { get; set; }

        /// <summary>
        /// Lower-cases Id and looks for "hd" anywhere in it, so "Ch-HD2" and "hdmi1" both count as
        /// HD; a null Id gives false.
        /// </summary>
        public bool IsHd => Id?.ToLower().Contains("hd") ?? false;

        /// <summary>
        /// Compares every stored setting, including Id with ordinal string equality. Keep this list
        /// in step with GetHashCode, since equal objects must give equal hashes.
        /// </summary>
        public bool Equals(HyperboxChannel other)
        {
            if ((object)other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;

            return Enabled == other.Enabled && Id == other.Id &&
                   string.Equals(BoxName, other.BoxName) && string.Equals(ChannelName, other.ChannelName) &&
                   string.Equals(ShoreMode, other.ShoreMode) &&
                   SendToShore == other.SendToShore && DeInterlace == other.DeInterlace &&
                   BitRate == other.BitRate && shoreBitRate == other.shoreBitRate && Record == other.Record &&
                   string.Equals(TextOverlay, other.TextOverlay) &&
                   string.Equals(TextOverlayProps, other.TextOverlayProps) && TimeOverlay == other.TimeOverlay &&
                   string.Equals(TimeOverlayProps, other.TimeOverlayProps) &&
                   string.Equals(RecordingExtension, other.RecordingExtension) &&
                   MaxRecordingSize == other.MaxRecordingSize && MaxRecordingTime == other.MaxRecordingTime;
        }

        /// <summary>
        /// Requires the exact same runtime type, so an instance of a derived class never equals a
        /// base instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            if (obj.GetType() != GetType())
                return false;
            return Equals((HyperboxChannel)obj);
        }

        /// <summary>
        /// Folds each field in the order Equals checks them: it multiplies the running value by
        /// 397, then XORs in the next field's hash. unchecked lets the multiply wrap on overflow
        /// instead of throwing in a checked build.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = Id?.GetHashCode() ?? 0;
                hashCode = hashCode * 397 ^ Enabled.GetHashCode();
                hashCode = hashCode * 397 ^ (BoxName != null ? BoxName.GetHashCode() : 0);
                hashCode = hashCode * 397 ^ (ChannelName != null ? ChannelName.GetHashCode() : 0);
                hashCode = hashCode * 397 ^ (ShoreMode != null ? ShoreMode.GetHashCode() : 0);
                hashCode = hashCode * 397 ^ SendToShore.GetHashCode();
                hashCode = hashCode * 397 ^ DeInterlace.GetHashCode();
                hashCode = hashCode * 397 ^ BitRate.GetHashCode();
                hashCode = hashCode * 397 ^ shoreBitRate.GetHashCode();
                hashCode = hashCode * 397 ^ Record.GetHashCode();
                hashCode = hashCode * 397 ^ (TextOverlay != null ? TextOverlay.GetHashCode() : 0);
                hashCode = hashCode * 397 ^ (TextOverlayProps != null ? TextOverlayProps.GetHashCode() : 0);
                hashCode = hashCode * 397 ^ TimeOverlay.GetHashCode();
                hashCode = hashCode * 397 ^ (TimeOverlayProps != null ? TimeOverlayProps.GetHashCode() : 0);
                hashCode = hashCode * 397 ^ (RecordingExtension != null ? RecordingExtension.GetHashCode() : 0);
                hashCode = hashCode * 397 ^ MaxRecordingSize.GetHashCode();
                hashCode = hashCode * 397 ^ MaxRecordingTime;
                return hashCode;
            }
        }

        /// <summary>
        /// Calls the static object.Equals, which returns true for two nulls, false when only one is
        /// null, and otherwise calls the overridden Equals.
        /// </summary>
        public static bool operator ==(HyperboxChannel left, HyperboxChannel right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(HyperboxChannel left, HyperboxChannel right)
        {
            return !Equals(left, right);
        }
    }
}
