/*
 * A property provider that reads another provider, with an Id, XML persistence, Initialize and
 * Cleanup calls, and UpdateUnits to change its target Unit.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations
{
    public interface IUnitToUnitConverter : IPropertyProvider
    {
        Guid Id { get; }

        XElement ToXElement(XName name);

        void FromXElement(XElement element);

        IPropertyProvider PropertySource { get; }

        void Initialize();
        void Cleanup();
        void UpdateUnits(Unit unit);
        void NotifyConfigChanged();
    }
}
