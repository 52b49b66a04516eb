/*
 * Named, loadable strategy for one observation type, with XML output, a saveable view model and an
 * Updated callback taking an observation.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;

namespace ElleVo.NavViewCore.Observations {
    public interface IObservationStrategy<T> : ILoadable where T : Observation {
        string Name { get; }
        XElement ToXElement(XName name);
        SaveableViewModelBase ViewModel { get; }
        Action<T> Updated { get; set; }
    }
}
