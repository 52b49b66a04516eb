/*
 * Contract for every simulation strategy: it has a unique name, can be loaded and disposed,
 * exposes its data source and interval, writes configuration and runtime state to XML separately,
 * advances by an elapsed time and raises ConfigChanged.
 */
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using System;
using System.Xml.Linq;

namespace ElleVo.Simulation.Models
{
    public interface ISimulationStrategy : IUniqueName, ILoadable, IDisposable
    {
        DataSource DataSource { get; }

        TimeSpan Interval { get; } 

        string TypeName { get; }

        XElement ToXElement(XName name);

        XElement StateToXElement(XName name);

        void StateFromXElement(XElement element);

        void DoSimulation(TimeSpan elapsed);

        event EventHandler ConfigChanged;
    }
}
