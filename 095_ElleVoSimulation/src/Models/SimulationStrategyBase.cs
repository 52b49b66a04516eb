/*
 * Supplies the shared configuration handling for simulation strategies. It holds a name and a
 * bounded update interval, and changes to either raise ConfigChanged. It round-trips Id, Name and
 * Interval through XML. Its state and lifecycle hooks do nothing, so a subclass has to implement
 * only DoSimulation and overrides the rest as needed.
 */
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations;
using System;
using System.Xml.Linq;

namespace ElleVo.Simulation.Models
{
    public abstract class SimulationStrategyBase : BindableObject, ISimulationStrategy
    {
        private string name;
        private TimeSpan interval;

        public static readonly TimeSpan DefaultSimulationInterval = TimeSpan.FromMilliseconds(500);
        public static readonly TimeSpan MinimumSimulationInterval = TimeSpan.FromMilliseconds(15);
        public static readonly TimeSpan MaximumSimulationInterval = TimeSpan.FromDays(1);

        /// <summary>
        /// Interval is set through its property, so the default passes the clamp and raises
        /// ConfigChanged while nothing has subscribed yet.
        /// </summary>
        public SimulationStrategyBase()
        {
            IsEnabled = true;

            Interval = DefaultSimulationInterval;
        }

        public Guid Id { get; protected set; }

        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;

                    NotifyConfigChanged();
                }
            }
        }

        public bool IsEnabled
        {
            get;
            set;
        }

        public string Description { get; set; }

        public string TypeName { get; set; }

        public DataSource DataSource { get; protected set; }

        public TimeSpan Interval
        {
            get { return interval; }
            set
            {
                // The check compares the incoming value before clamping, so a value the clamp
                // changes raises ConfigChanged even when the stored interval stays the same.
                if (interval != value)
                {
                    interval = MathHelpers.Clamp(value, MinimumSimulationInterval, MaximumSimulationInterval);

                    NotifyConfigChanged();
                }
            }
        }

        public bool Updated
        {
            get;
            set;
        }

        public virtual XElement ToXElement(XName name)
        {
            // Version is fixed at 1.0, and Type is the runtime class name that
            // SimulationStrategyFactory.FromElement matches on; FromXElement reads neither of
            // them.
            return new XElement(name,
                new XAttribute("Version", "1.0"),
                new XAttribute("Type", GetType().Name),
                new XAttribute("Id", Id),
                new XElement("Name", Name),
                new XElement("Interval", Interval));
        }

        public virtual void FromXElement(XElement element)
        {
            // The explicit Guid conversion throws if the Id attribute is missing.
            Id = (Guid)element.Attribute("Id");
            Name = (string)element.Element("Name") ?? "--";
            // A missing Interval keeps the current value, which is 500 ms after construction; a
            // present one goes through the clamping setter. Both this assignment and the Name
            // assignment can raise ConfigChanged while loading.
            Interval = (TimeSpan?)element.Element("Interval") ?? Interval;
        }

        /// <summary>
        /// By default a strategy has no runtime state: this returns null, and StateFromXElement
        /// ignores its input.
        /// </summary>
        public virtual XElement StateToXElement(XName name)
        {
            return null;
        }

        public virtual void StateFromXElement(XElement element)
        {
        }

        public virtual void Load()
        {

        }

        public virtual void OnLoaded()
        {

        }

        public virtual void Unload()
        {

        }

        public virtual void OnUnloaded()
        {

        }

        public event EventHandler ConfigChanged;
        public void NotifyConfigChanged()
        {
            // With no subscribers the null-conditional call does nothing.
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each subclass defines how a step advances for the elapsed time it is given.
        /// </summary>
        public abstract void DoSimulation(TimeSpan elapsed);

        public virtual void Dispose()
        {

        }
    }
}
