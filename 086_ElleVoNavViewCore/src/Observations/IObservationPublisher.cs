/*
 * Disposable publisher that saves to and loads from XML.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.NavViewCore.Observations {
    public interface IObservationPublisher : IDisposable {
        XElement ToXElement(XName name);
        void FromXElement(XElement element);
    }
}
