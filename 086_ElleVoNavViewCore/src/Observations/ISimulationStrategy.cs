/*
 * Named strategy that makes a simulated observation from elapsed time, saves to XML and has a
 * saveable view model.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.ViewModel;

namespace ElleVo.NavViewCore.Observations {
    public interface ISimulationStrategy<T>
        where T : Observation {
        string Name { get; }
        T DoSimulation(TimeSpan elapsed);
        XElement ToXElement(XName name);
        SaveableViewModelBase ViewModel { get; }
    }
}
