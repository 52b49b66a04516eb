/*
 * Combines data formatting with a current string, plus an Id, XML save and load through ToXElement
 * and FromXElement, a property source, an editable display name and lifecycle calls.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations
{
    public interface IUnitToStringFormatter : IDataFormatter, IStringData
    {
        Guid Id { get; }
       
        XElement ToXElement(XName name);

        void FromXElement(XElement element);

        IPropertyProvider PropertySource { get; }

        string DisplayName { get; set; }

        void Initialize();
        void Cleanup();
        void UpdateFormat(string format);
        void NotifyConfigChanged();
    }
}
