/*
 * Double data with an Id, XML round-trip, a source provider, an editable display name and
 * Initialize, Cleanup and config-change calls.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.NavViewCore.Observations
{
    public interface IUnitToValue : IDoubleData
    {
        Guid Id { get; }

        XElement ToXElement(XName name);

        void FromXElement(XElement element);

        IPropertyProvider PropertySource { get; }

        string DisplayName { get; set; }

        void Initialize();
        void Cleanup();
        void NotifyConfigChanged();

    }
}
