using System;
using System.Xml.Linq;
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;

namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// Produces observations from a simulation once a second while loaded and hands each one to
    /// Updated. The saved element nests the simulation's own element, named Strategy.
    /// </summary>
    public abstract class SimulatedObservationStrategy<T> : IObservationStrategy<T> where T : Observation
    {
        public const string TypeName = "Simulated";

        private static readonly TimeSpan SimulationInterval = TimeSpan.FromSeconds(1);

        private NonDriftingTimer simulationTimer;
        private TimeSpan startTime;

        public abstract string Name { get; }

        public abstract SaveableViewModelBase ViewModel { get; }

        public Action<T> Updated { get; set; }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("Version", "1.0"),
                new XAttribute("Type", TypeName),
                SimulationToXElement("Strategy"));
        }

        protected abstract XElement SimulationToXElement(XName name);

        protected abstract T DoSimulation(TimeSpan elapsed);

        public void Load()
        {
        }

        public void OnLoaded()
        {
            startTime = TimeController.SystemNow;
            simulationTimer = new NonDriftingTimer
            {
                Callback = OnSimulationTick,
                Interval = SimulationInterval
            };
        }

        public void Unload()
        {
            simulationTimer?.Dispose();
            simulationTimer = null;
        }

        public void OnUnloaded()
        {
        }

        private void OnSimulationTick(object state)
        {
            try
            {
                // A simulation that has nothing to report yet returns null; nothing is handed on.
                var observation = DoSimulation(TimeController.SystemNow - startTime);
                if (observation != null)
                {
                    Updated?.Invoke(observation);
                }
            }
            catch (Exception)
            {
                // A failing simulation step is skipped; the timer keeps running.
            }
        }
    }

    /// <summary>
    /// Simulated strategy driven by a given simulation (a fixed heading, course made good, ...).
    /// </summary>
    public class SimulatedObservationStrategy<T, TSimulation> : SimulatedObservationStrategy<T>
        where T : Observation
        where TSimulation : ISimulationStrategy<T>
    {
        public SimulatedObservationStrategy(TSimulation simulation)
        {
            Simulation = simulation;
        }

        public TSimulation Simulation { get; }

        public override string Name => Simulation.Name;

        public override SaveableViewModelBase ViewModel => Simulation.ViewModel;

        protected override XElement SimulationToXElement(XName name) => Simulation.ToXElement(name);

        protected override T DoSimulation(TimeSpan elapsed) => Simulation.DoSimulation(elapsed);
    }
}
