/*
 * Evaluates a list of text equations against one shared DataMonitor on a periodic timer and
 * publishes their values through a MultiDataPublisher. Configuration arrives either from XML
 * through FromXElement, with the monitor part held back until OnLoaded, or from a
 * GenericCalcConfig through SetConfig. Both routes rebuild the EquationToValue list before handing
 * it to the publisher. OnLoaded applies the monitor settings, initializes the monitor and starts
 * the timer, while Unload stops the timer and cleans the monitor up. On each tick every equation
 * runs in order, and then the results are published once, stamped with the current system time.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml.Linq;
using ElleVo.Calculations.ViewModels;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Expressions;
using System.Linq;

using ElleVo.Framework;

namespace ElleVo.Calculations.Models
{
    /// <summary>
    /// Calculation that evaluates equations over monitored data and publishes the results.
    /// </summary>
    internal class GenericCalculation : Calculation
    {
        internal static readonly string CalculationType = "Generic";
        internal static readonly string CalculationTypeDisplayName = "Generic";

        private const string CalculationDataSourceId = "Generic";

        private Timer updateTimer;
        /// <summary>
        /// Monitor settings read by FromXElement are kept here and applied only in OnLoaded, so the
        /// monitor is configured just before it is initialized.
        /// </summary>
        private XElement dataMonitorElement;

        private TimeSpan updateInterval;
        private MultiDataPublisher dataPublisher;

        /// <summary>
        /// 0 means no tick is running and 1 means a tick holds the calculation. TimerTick sets it
        /// with Interlocked, so an overlapping timer callback is skipped rather than run alongside
        /// the current one.
        /// </summary>
        private int calculationInProgress;  //used with Interlocked

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericCalculation"/> class.
        /// </summary>
        /// <param name="id">The calculation identifier.</param>
        public GenericCalculation(Guid id) : base(id)
        {
            Id = id;
            this.Name = CalculationDataSourceId;
            this.dataSource = DataSourceFactory.Create(this);
            this.DataMonitor = new DataMonitor();
            this.Equations = new List<EquationToValue>();

            // Assigning through the DataPublisher setter attaches the publisher's data source as a
            // child. This default configuration stays in use until a DataPublisher element or
            // SetConfig supplies another.
            this.DataPublisher = MultiDataPublisher.Create(new DataPublisherConfig(), this.Equations);

            DataSource.AddChild(DataPublisher.ObservationPropertyPublisher.DataSource);

            viewModelFactory = new GenericCalculationViewModelFactory(this);

            // The calculation ticks every 500 ms unless UpdateInterval is changed.
            updateInterval = TimeSpan.FromMilliseconds(500.0);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericCalculation"/> class.
        /// </summary>
        /// <param name="element">The configuration.</param>
        public GenericCalculation(XElement element) : this((Guid)element.Attribute("Id"))
        {
            FromXElement(element);
        }


        /// <inheritdoc />
        public override System.Xml.Linq.XElement ToXElement(System.Xml.Linq.XName name)
        {
            // Version 1.0, Type "Generic" and Id are written as attributes. The equations follow
            // as repeated Equation elements in list order, and FromXElement reads them back in
            // that same order.
            var result = new XElement(name,
                new XAttribute("Version", 1.0),
                new XAttribute("Type", CalculationType),
                new XAttribute("Id", Id),
                new XElement("Name", Name));
            foreach(var equation in Equations)
                result.Add(new XElement("Equation", equation.Equation));

            // The monitor is written from the live DataMonitor object, not from the stored
            // dataMonitorElement.
            result.Add(DataMonitor.ToXElement("DataMonitor"));
            if (DataPublisher != null)
                result.Add(DataPublisher.Config.ToXElement("DataPublisher"));

            return result;
        }

        /// <inheritdoc />
        public void FromXElement(System.Xml.Linq.XElement element)
        {
            // A null element leaves the calculation unchanged.
            if (element == null) return;

            // A missing Name element falls back to "Generic".
            Name = (string)element.Element("Name") ?? CalculationDataSourceId;

            var equations = new List<String>();
            foreach(var e in element.Elements("Equation")) {
                equations.Add((string) e);
            }
            // SetupEquations replaces the list with new objects, so the publisher built below
            // receives these new EquationToValue instances.
            this.SetupEquations(equations);

            dataMonitorElement = element.Element("DataMonitor");

            var elementPublisher = element.Element("DataPublisher");
            // Without a DataPublisher element, the publisher created in the constructor keeps its
            // default configuration.
            if (elementPublisher != null)
                this.DataPublisher = MultiDataPublisher.Create(
                    DataPublisherConfig.Create(elementPublisher),
                    Equations.Cast<IDoubleData>().ToList());
        }

        /// <inheritdoc />
        public override void Load()
        {
        }

        /// <inheritdoc />
        public override void OnLoaded()
        {
            // Monitor settings must be in place before Initialize. The timer starts last so that
            // the first tick sees an initialized monitor.
            DataMonitor.FromXElement(dataMonitorElement);

            this.DataMonitor.Initialize();

            StartTimer();
        }

        /// <inheritdoc />
        public override void Unload()
        {
            // The timer is stopped first so that no further ticks are scheduled once the monitor
            // cleanup begins.
            StopTimer();

            this.DataMonitor.Cleanup();
        }

        /// <inheritdoc />
        public override void OnUnloaded()
        {
        }

        public DataMonitor DataMonitor { get; private set; }

        /// <summary>
        /// Gets or sets the interval at which the calculation is performed.
        /// </summary>
        public TimeSpan UpdateInterval
        {
            get { return updateInterval; }
            set
            {
                // Only a real change restarts the timer, and that restart starts it even if the
                // calculation has not been loaded.
                if (updateInterval != value)
                {
                    StopTimer();
                    updateInterval = value;
                    StartTimer();
                }
            }
        }

        public List<EquationToValue> Equations { get; set; }

        public MultiDataPublisher DataPublisher
        {
            get =>dataPublisher; 
            private set
            {
                // Assigning the same publisher again leaves the data source tree untouched.
                // Otherwise the old publisher's data source is detached before the new one is
                // attached.
                if (!Object.Equals(dataPublisher, value))
                {
                    if (dataPublisher != null)
                    {
                        this.DataSource.RemoveChild(
                                dataPublisher.ObservationPropertyPublisher.DataSource);
                    }
                    dataPublisher = value;
                    if (dataPublisher != null)
                    {
                        DataSource.AddChild(dataPublisher.ObservationPropertyPublisher.DataSource);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the calculation configuration.
        /// </summary>
        /// <returns>The configuration.</returns>
        public GenericCalcConfig GetConfig()
        {
            // A null publisher is reported with a default DataPublisherConfig, and the equations
            // are reported as their text only.
            return new GenericCalcConfig(this.DataMonitor.GetConfig(), this.Name,
                this.Equations.Select(s => s.Equation).ToList(), this.DataPublisher?.Config ?? new DataPublisherConfig());
        }

        /// <summary>
        /// Sets the configuration for the calculation.
        /// </summary>
        /// <param name="config">The configuration.</param>
        public void SetConfig(GenericCalcConfig config)
        {
            Name = config.Name;

            this.DataMonitor.SetConfig(config.DataMonitorConfig);
            // The monitor is configured before the equations are rebuilt, and the publisher is
            // updated afterwards so it is handed the freshly created EquationToValue objects.
            this.SetupEquations(config.Equations);

            // When the observation type is unchanged, the existing publisher is updated in place.
            // A different type builds a new publisher, and the setter swaps the child data source.
            if (DataPublisher.ObservationPropertyPublisher.ObservationType ==
                config.DataPublisherConfig.ObservationType)
            {
                this.DataPublisher.UpdateConfig(config.DataPublisherConfig, this.Equations);
            }
            else
            {
                this.DataPublisher = MultiDataPublisher.Create(config.DataPublisherConfig, this.Equations);
            }

            // Listeners are notified only after the name, monitor, equations and publisher have
            // all been updated.
            this.NotifyConfigChanged();
        }

        /// <summary>
        /// Start the update timer which controls the calculated output.
        /// </summary>
        private void StartTimer()
        {
            // Any existing timer is disposed before a new one is created, so a restart leaves no
            // old timer firing. The first callback comes after one interval.
            StopTimer();
            updateTimer = new Timer(TimerTick, null, UpdateInterval, UpdateInterval);
        }

        /// <summary>
        /// Stop the update timer.
        /// </summary>
        private void StopTimer()
        {
            var t = updateTimer;
            if (t != null)
            {
                // Only the caller whose exchange actually clears the field disposes t, so two
                // concurrent stops cannot both dispose the same timer.
                if (Interlocked.CompareExchange(ref updateTimer, null, t) == t)
                {
                    t.Dispose();
                }
            }
        }

        /// <summary>
        /// Evaluate the equations and publish the results.
        /// </summary>
        /// <param name="state"></param>
        private void TimerTick(object state)
        {
            // Only perform if the execution is not already in progress.
            if (Interlocked.CompareExchange(ref calculationInProgress, 1, 0) == 0)
            {
                try {
                    // All equations are evaluated before the single publish, so one publication
                    // carries values from the same tick. An equation whose text never parsed
                    // yields NaN.
                    foreach (var equation in Equations)
                        equation.ExecuteScript();

                    this.DataPublisher?.ObservationPropertyPublisher.Publish(TimeController.SystemNow);
                }
                catch(Exception)
                {
                }
                finally
                {
                    // The flag is reset in finally so that an exception, swallowed by the empty
                    // catch, does not block all later ticks.
                    Interlocked.Exchange(ref calculationInProgress, 0);
                }
            }
        }

        public void SetupEquations(List<String> equations)
        {
            // A new list is built rather than the old one being cleared. Null input yields an
            // empty list.
            Equations = new List<EquationToValue>();
            if (equations == null)  
                return;
            
            foreach (var s in equations)
            {
                // Every equation shares this calculation's DataMonitor. A text that fails to parse
                // still gets an entry, whose value stays NaN.
                Equations.Add(new EquationToValue(s, DataMonitor));
            }
        }

        /// <summary>
        /// Validates the expression against the given source names without building an
        /// EquationToValue. Success returns true with "Script OK", and failure returns false with
        /// the exception's message.
        /// </summary>
        public static StatusMessage CheckScript(IEnumerable<string> sources, string expression)
        {
            try
            {
                KeyedValueExpression<double>.ValidateExpression(expression, sources.ToList());
                return new StatusMessage(true, "Script OK");
            }
            catch (Exception e)
            {
                return new StatusMessage(false, e.Message);
            }
        }
    }
}
