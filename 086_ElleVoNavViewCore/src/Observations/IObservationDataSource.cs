using System;
using System.Xml.Linq;
using ElleVo.Common.Time;

namespace ElleVo.NavViewCore.Observations {
    /// <summary>
    /// A configurable observation source that round-trips through XML.
    /// </summary>
    public interface IObservationDataSource {
        Guid Id { get; }
        DataSource DataSource { get; }
        string DisplayName { get; set; }
        XElement ToXElement(XName name);
        void FromXElement(XElement element);
        /// <summary>
        /// Initialize comes before use and Cleanup after it.
        /// </summary>
        void Initialize();

        void Cleanup();

        Type ObservationType { get; }

        void NotifyConfigChanged();

        /// <summary>
        /// Fires with no typed payload, for listeners that do not know the observation type.
        /// </summary>
        event EventHandler<EventArgs> NewObservationNoType;
    }
}
