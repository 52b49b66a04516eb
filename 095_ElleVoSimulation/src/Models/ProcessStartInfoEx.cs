/*
 * Holds an enabled flag together with a ProcessStartInfo. Only FileName and Arguments are written
 * to XML, read back from it and compared for equality. A default instance is disabled and has a
 * new ProcessStartInfo. FromXElement overlays values onto an existing instance, which is how the
 * pipelay configuration loads each stored entry.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace ElleVo.Simulation.Models
{
    internal class ProcessStartInfoEx : INotifyPropertyChanged, IEquatable<ProcessStartInfoEx>
    {
        public ProcessStartInfoEx()
        {
            IsEnabled = false;
            ProcessStartInfo = new ProcessStartInfo
            {
            };
        }

        public ProcessStartInfoEx(ProcessStartInfoEx other)
        {
            IsEnabled = other.IsEnabled;
            ProcessStartInfo = other.ProcessStartInfo.CopyConstructor();
        }

        public System.Xml.Linq.XElement ToXElement(System.Xml.Linq.XName name)
        {
            return new System.Xml.Linq.XElement(name,
                new System.Xml.Linq.XElement("IsEnabled", IsEnabled),
                new System.Xml.Linq.XElement(nameof(ProcessStartInfo.FileName), ProcessStartInfo.FileName),
                new System.Xml.Linq.XElement(nameof(ProcessStartInfo.Arguments), ProcessStartInfo.Arguments));
        }

        public void FromXElement(System.Xml.Linq.XElement element)
        {
            if (element is null) return;

            // If the child is absent, the cast yields null and the current value stays. Text that
            // is not a valid boolean makes the cast throw FormatException.
            IsEnabled = (bool?)element.Element("IsEnabled") ?? IsEnabled;

            // The string cast yields null only when the child is absent. An empty FileName element
            // therefore sets an empty string rather than keeping the old value.
            ProcessStartInfo.FileName = (string)element.Element(nameof(ProcessStartInfo.FileName)) ?? ProcessStartInfo.FileName;
            ProcessStartInfo.Arguments = (string)element.Element(nameof(ProcessStartInfo.Arguments)) ?? ProcessStartInfo.Arguments;
        }

        public bool IsEnabled { get; set; }
        public ProcessStartInfo ProcessStartInfo { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        #region Equality overrides

        public bool Equals(ProcessStartInfoEx other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;

            // FileName and Arguments are compared with string.Equals, which is ordinal and
            // case-sensitive, so "App.exe" and "app.exe" are different.
            return IsEnabled == other.IsEnabled &&
                   ProcessStartInfo.FileName.Equals(other.ProcessStartInfo.FileName) &&
                   ProcessStartInfo.Arguments.Equals(other.ProcessStartInfo.Arguments);
        }

        public override bool Equals(object obj) => !(obj is null) && (ReferenceEquals(this, obj) || obj.GetType() == GetType() && Equals((ProcessStartInfoEx)obj));

        #endregion
    }
}
