/*
 * Receives a changed XML document together with the Guid of its source.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.Common.Interfaces
{
    public interface IMonitorChanges
    {
        void NotifyOfChange(Guid source, XDocument document);
    }
}
