using System;
using System.Xml.Linq;
using ElleVo.AdcpProfiler.Models.Status;
using ElleVo.Common.Events;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.AdcpProfiler.Models
{
    /// <summary>
    /// A profile of the water column that is built continuously from a profiler's data, with its
    /// settings. Local profiles process live data (RealTimeContinuousProfile); remote ones take
    /// their status from the network (RemoteContinuousProfile).
    /// </summary>
    internal abstract class ContinuousProfile : IAdcpProfile
    {
        public const string TypeName = "Continuous";

        protected ContinuousProfile(Guid id)
        {
            Id = id;
            Name = string.Empty;
            Description = string.Empty;
            Settings = new ProfilerSettings();
            DataSource = DataSourceFactory.Create(this);
        }

        public Guid Id { get; }

        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The version of the profile held by the network; empty while local changes are not
        /// uploaded.
        /// </summary>
        public string RowVersion { get; set; }

        /// <summary>
        /// Setting true marks local changes (clears the row version); false does nothing.
        /// </summary>
        public bool IsUpdated
        {
            get { return string.IsNullOrEmpty(RowVersion); }
            set
            {
                if (value)
                    RowVersion = string.Empty;
            }
        }

        public ProfilerSettings Settings { get; }

        public DataSource DataSource { get; }

        public abstract ProfileStatus GetStatus();

        public event EventHandler<EventArgs<ProfileStatus>> StatusUpdated;

        protected void NotifyStatusUpdated(ProfileStatus status)
        {
            StatusUpdated?.Invoke(this, new EventArgs<ProfileStatus>(status));
        }

        public event EventHandler<EventArgs> ConfigChanged;

        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Load()
        {
        }

        public virtual void Unload()
        {
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("Id", Id),
                new XElement("Type", TypeName),
                new XElement("Name", Name),
                new XElement("Description", Description),
                new XElement("RowVersion", RowVersion),
                Settings.ToXElement("Settings"));
        }

        /// <summary>
        /// The element carries the profile's Id, so a receiver can match it to its own copy.
        /// </summary>
        public XElement ToUniqueIdElement(XName name)
        {
            return ToXElement(name);
        }

        /// <summary>
        /// The Id is fixed at construction and is not read here.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            Name = (string)element.Element("Name") ?? Name;
            Description = (string)element.Element("Description") ?? Description;
            RowVersion = (string)element.Element("RowVersion") ?? RowVersion;
            Settings.FromXElement(element.Element("Settings"));
        }
    }
}
