/*
 * Data source with an id and an editable display name that saves to and loads from XML and can
 * signal a configuration change.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Time;

namespace ElleVo.NavViewCore.Observations {
    public partial interface IObservationDataSource {
        Guid Id { get; }
        DataSource DataSource { get; }
        string DisplayName { get; set; }
        XElement ToXElement(XName name);
        void FromXElement(XElement element);
        void NotifyConfigChanged();
    }
}
