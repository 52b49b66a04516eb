using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.Common
{
    /// <summary>
    /// Import settings that also state how a device's times relate to UTC.
    /// </summary>
    public class ImportFileSettings : ImportSettings
    {
        public ImportFileSettings() : base()
        {
            // New settings start as UTC, so imported times need no offset until the user picks
            // another option.
            DateTimeKindOption = CustomDateTimeKindOption.Utc;
        }

        public ImportFileSettings(XElement element) : base(element)
        {
        }

        public override XElement ToXElement(XName xName)
        {
            var element = base.ToXElement(xName);

            element.Add(new XElement("DateTimeKindOption", DateTimeKindOption));

            // The offset element is written only when an offset is set. On reading, a missing
            // element casts to a null TimeSpan?.
            if (CustomTimeFromUtcImportOffset != null)
            {
                element.Add(new XElement("CustomImportTimeOffset", CustomTimeFromUtcImportOffset.Value));
            }

            return element;
        }

        public override void FromXElement(XElement element)
        {
            base.FromXElement(element);

            // If the element is missing, the current option is kept.
            DateTimeKindOption = element.GetElementValue("DateTimeKindOption", DateTimeKindOption);
            CustomTimeFromUtcImportOffset = (TimeSpan?)element.Element("CustomImportTimeOffset");

            // Notifies only after every value is loaded, so listeners never see a half-read state.
            NotifyChanged();
        }

        // Default DateTimeKind to DateTimeKind.Utc.
        // DateTimeKind.Utc - This option is important when importing multiple
        // devices into one A7200 file in different time zones. Each device's time
        // will be converted to UTC before being written to the file allowing
        // them to be compared on any file play back or export and persist
        // the time zone information to the database.
        //
        // DateTimeKind.Local - While this is an option, it is likely to cause a
        // problem down stream if the system time zone is changed and playback or
        // post processed at that time. The times will get out of sync unless all
        // clocks are reset.  Every computer running 4MelbeVel would need to have its
        // time zone the same and reset at the same time in that situation to get
        // things set right again.
        //
        // DateTimeKind.Unspecified - this option should not be used as it could
        // stop subsequent playback of other devices in real time as 4MelbeVel will not
        // know how to offset the time it since it is unknown.
        //
        // Custom - allow users to select custom offset from UTC
        public CustomDateTimeKindOption DateTimeKindOption { get; set; }

        // The Offset falue that will be used to offset the time relative to UTC of the measured device.
        public TimeSpan? CustomTimeFromUtcImportOffset { get; set; }

        /// <summary>
        /// Returns how far the device's time is ahead of UTC. Local reads the machine clock on each
        /// call, so the result follows daylight-saving changes. Example: Custom with an offset of
        /// +02:00 returns two hours. Custom with no offset returns zero.
        /// </summary>
        public TimeSpan OffsetFromUtc()
        {
            switch (DateTimeKindOption)
            {
                case CustomDateTimeKindOption.Utc:
                    return TimeSpan.Zero;
                case CustomDateTimeKindOption.Local:
                    return DateTime.Now - DateTime.UtcNow;
                case CustomDateTimeKindOption.Custom:
                    return CustomTimeFromUtcImportOffset ?? TimeSpan.Zero;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
