/*
 * Wraps an ISimulationStrategy as a loadable observation source. Name, Id, DataSource and XML
 * state are forwarded to the strategy. OnLoaded records a start time and starts a NonDriftingTimer
 * that calls the strategy's DoSimulation with the time elapsed since then. When the strategy
 * reports a configuration change, the timer interval is refreshed and the change is passed on
 * through this source's own ConfigChanged event. Unload disposes the timer.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Observations;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Simulation.Models
{
    public class SimulatedObservationSource : ILoadable
    {
        NonDriftingTimer simulationTimer;
        private TimeSpan startTime;
        readonly ISimulationStrategy simulationStrategy;
        public SimulatedObservationSource(ISimulationStrategy simulationStrategy)
        {
            this.simulationStrategy = simulationStrategy;
        }

        public XElement ToXElement(XName name)
        {
            return simulationStrategy.ToXElement(name);
        }

        public XElement StateToXElement(XName name)
        {
            return simulationStrategy.StateToXElement(name);
        }

        /// <summary>
        /// A null element is ignored, leaving the strategy's current state.
        /// </summary>
        public void StateFromXElement(XElement element)
        {
            if (element != null)
            {
                simulationStrategy.StateFromXElement(element);
            }
        }

        public string Name => simulationStrategy.Name;

        public Guid Id => simulationStrategy.Id;

        public DataSource DataSource => simulationStrategy.DataSource;

        public ISimulationStrategy SimulationStrategy => simulationStrategy; 

        /// <summary>
        /// Valid only after OnLoaded has set startTime; before that it is measured from
        /// TimeSpan.Zero.
        /// </summary>
        protected TimeSpan Elapsed => TimeController.SystemNow - startTime;

        public void Load()
        {
            simulationStrategy.Load();
        }

        public void OnLoaded()
        {
            simulationStrategy.OnLoaded();
            // Set before the timer is created, so the first tick sees an elapsed time close to
            // zero.
            startTime = TimeController.SystemNow;
            simulationTimer = new NonDriftingTimer
            {
                Callback = OnSimulationTick,
                Interval = simulationStrategy.Interval
            };
            // Config changes raised by the strategy go through OnConfigChanged, which updates the
            // timer interval.
            simulationStrategy.ConfigChanged += (o, e) => OnConfigChanged();
        }

        public void Unload()
        {
            simulationStrategy.Unload();
            if (simulationTimer != null)
            {
                simulationTimer.Dispose();
                // Cleared so that a later OnConfigChanged skips the interval update instead of
                // touching a disposed timer.
                simulationTimer = null;
            }
        }

        public void OnUnloaded()
        {
            simulationStrategy.OnUnloaded();
        }

        private void OnSimulationTick(object state)
        {

            try
            {
                simulationStrategy.DoSimulation(Elapsed);
            }
            catch (Exception)
            {
                // swallowed, since we don't want to Dispose the
                // timer because of an exception, which will break our driver
                // at least until it's restarted.
            }
        }

        public event EventHandler<EventArgs> ConfigChanged;

        public void OnConfigChanged()
        {
            // The timer is null before OnLoaded and after Unload; in those states only the event
            // is raised.
            if (simulationTimer != null)
            {
                simulationTimer.Interval = simulationStrategy.Interval;
            }
          

            // Copying to a local keeps the null check and the call on the same delegate even if a
            // handler unsubscribes in between. Listeners receive null EventArgs.
            var handler = ConfigChanged;

            if (handler != null)
            {
                handler(this, null);
            }
        }
    }
}
