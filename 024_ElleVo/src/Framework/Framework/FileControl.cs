using System;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.Framework.Framework
{
    /// <summary>
    /// The roll-over rule of a logging file: when to start a new file (by age or by size) and how
    /// the new file is named. Stored as XML with FileControlMode, FileIncrementOption, MaxFileSize
    /// and MaxFileTimeSpan elements, the names the older flat layout used as well.
    /// </summary>
    public class FileControl : IEquatable<FileControl>
    {
        public static readonly TimeSpan DefaultMaxFileTime = TimeSpan.FromHours(1);
        public const long DefaultMaxFileSize = 10 * 1024 * 1024;

        public FileControl()
        {
            FileControlMode = FileControlMode.TimeControl;
            FileIncrementMode = FileIncrementMode.Counter;
            MaxFileTime = DefaultMaxFileTime;
            MaxFileSize = DefaultMaxFileSize;
        }

        public FileControlMode FileControlMode { get; set; }

        public FileIncrementMode FileIncrementMode { get; set; }

        /// <summary>
        /// In bytes.
        /// </summary>
        public long MaxFileSize { get; set; }

        public TimeSpan MaxFileTime { get; set; }

        /// <summary>
        /// True when a file that has been open for fileAge and holds fileSize bytes is due to be
        /// replaced by a new one.
        /// </summary>
        public bool ShouldStartNewFile(TimeSpan fileAge, long fileSize)
        {
            switch (FileControlMode)
            {
                case FileControlMode.TimeControl:
                    return MaxFileTime > TimeSpan.Zero && fileAge >= MaxFileTime;
                case FileControlMode.SizeControl:
                    return MaxFileSize > 0 && fileSize >= MaxFileSize;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The full path of the next file: directory, the base name without its extension, a
        /// counter or the start time, and the extension (given with or without its dot).
        /// </summary>
        public string GetNextFileName(string directory, string baseFileName, string extension, DateTime fileStartTime)
        {
            string name = Path.GetFileNameWithoutExtension(baseFileName ?? string.Empty);
            string ext = string.IsNullOrEmpty(extension) ? string.Empty : "." + extension.TrimStart('.');
            directory = directory ?? string.Empty;

            if (FileIncrementMode == FileIncrementMode.DateTime)
            {
                string stamp = fileStartTime.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture);
                return Path.Combine(directory, name + "_" + stamp + ext);
            }

            for (int counter = 1; ; counter++)
            {
                string path = Path.Combine(directory, string.Format(CultureInfo.InvariantCulture, "{0}_{1:000}{2}", name, counter, ext));
                if (!File.Exists(path))
                {
                    return path;
                }
            }
        }

        /// <summary>
        /// A one-line summary for lists, e.g. "New file every 01:00:00" or "New file every 10485760
        /// bytes".
        /// </summary>
        public string GetConfigString()
        {
            switch (FileControlMode)
            {
                case FileControlMode.TimeControl:
                    return string.Format(CultureInfo.InvariantCulture, "New file every {0}", MaxFileTime);
                case FileControlMode.SizeControl:
                    return string.Format(CultureInfo.InvariantCulture, "New file every {0} bytes", MaxFileSize);
                default:
                    return "Single file";
            }
        }

        public void UpdateFrom(FileControl other)
        {
            if (other == null)
            {
                return;
            }

            FileControlMode = other.FileControlMode;
            FileIncrementMode = other.FileIncrementMode;
            MaxFileSize = other.MaxFileSize;
            MaxFileTime = other.MaxFileTime;
        }

        public FileControl Clone()
        {
            var copy = new FileControl();
            copy.UpdateFrom(this);
            return copy;
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("FileControlMode", FileControlMode),
                new XElement("FileIncrementOption", FileIncrementMode),
                new XElement("MaxFileSize", MaxFileSize),
                new XElement("MaxFileTimeSpan", MaxFileTime));
        }

        /// <summary>
        /// A null element leaves every setting as it is; a missing child keeps that setting.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            FileControlMode = element.GetElementValue("FileControlMode", FileControlMode);
            FileIncrementMode = element.GetElementValue("FileIncrementOption", FileIncrementMode);
            MaxFileSize = element.GetElementValue("MaxFileSize", MaxFileSize);
            MaxFileTime = (TimeSpan?)element.Element("MaxFileTimeSpan") ?? MaxFileTime;
        }

        public bool Equals(FileControl other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            return FileControlMode == other.FileControlMode
                && FileIncrementMode == other.FileIncrementMode
                && MaxFileSize == other.MaxFileSize
                && MaxFileTime == other.MaxFileTime;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FileControl);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = (int)FileControlMode;
                hash = hash * 397 ^ (int)FileIncrementMode;
                hash = hash * 397 ^ MaxFileSize.GetHashCode();
                hash = hash * 397 ^ MaxFileTime.GetHashCode();
                return hash;
            }
        }
    }
}
