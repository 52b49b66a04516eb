/*
 * Observation configuration that can write itself to an XML element.
 */
using System.Xml.Linq;

namespace ElleVo.NavViewCore.Observations {
    public interface IObservationConfiguration {
        XElement ToXElement(XName name);

    }
}
