/*
 * Wraps an angular-acceleration model as a configurable calculation. Angular velocity observations
 * arrive through an observer and are passed to the model, and any acceleration it returns is
 * published on a child data source. The settings are written to XML and read back using the same
 * element names, and ApplyConfig rebuilds the observer and reloads the model from a new element.
 * Configuration changes raised by the model are re-raised as this object's ConfigChanged event.
 * OnLoaded and Unload pass the lifetime on to the observer when one exists.
 */
using System;
using ElleVo.Calculations.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.Common.Interfaces;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using System.Windows.Media;
using ElleVo.BigTextView.Models;
using ElleVo.Common.Units;
using System.ComponentModel;

namespace ElleVo.RemoteMotion.Models
{
    class AngularAccelerationCalculation : ICalculation
    {
        /// <summary>
        /// Written as the Type attribute by ToXElement and compared by the factory to pick this
        /// class when reading XML.
        /// </summary>
        internal static readonly string CalculationType = "AngularAccelerationCalculation";

        AngularAccelerationFromFilteredVelocityCalculation calculationModel;
        ObservationObserver<AngularVelocityObservation> angularVelocityObserver;
        /// <summary>
        /// Child source on which each computed acceleration is published.
        /// </summary>
        DataSource<AngularAccelerationObservation> angularAccelerationObservationDataSource;

        public AngularAccelerationCalculation(Guid id)
        {
            Id = id;
            Name = "Angular acceleration calculation";

            DataSource = DataSourceFactory.Create(this);
                // The model is created here, so the XML constructor, which chains to this one, can
                // load its settings into it straight after.
                calculationModel = new AngularAccelerationFromFilteredVelocityCalculation();
            // Filter changes made inside the model surface as ConfigChanged on this calculation.
            calculationModel.ConfigChanged += OnCalculationModelChanged;

            angularAccelerationObservationDataSource = DataSource.AddChild<AngularAccelerationObservation>("AngularAccelerationObservation", "Angular Acceleration");

            ViewModelFactory = new ViewModels.AngularAccelerationCalculationViewModelFactory(this);
        }
        /// <summary>
        /// Id comes from the attribute, a missing Name or Description becomes "--", and the model
        /// reads its filter from the CalculationModel element.
        /// </summary>
        public AngularAccelerationCalculation(XElement element)
            : this((Guid)element.Attribute("Id"))
        {
            Name = (string)element.Element("Name") ?? "--";
            Description = (string)element.Element("Description") ?? "--";
            angularVelocityObserver = ObservationObserver<AngularVelocityObservation>.Create(element.Element("AngularVelocityDataSource"), OnAngularVelocityObservation);
            calculationModel.FromXElement(element.Element("CalculationModel"));
        }

        public XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                new XAttribute("Id", Id),
                new XAttribute("Type", CalculationType),
                new XElement("Name", Name),
                new XElement("Description", Description)
                );
            // The source element is written only when an observer exists, while the model element
            // is always written.
            if (angularVelocityObserver != null)
                element.Add(angularVelocityObserver.ToXElement("AngularVelocityDataSource"));
            element.Add(calculationModel.ToXElement("CalculationModel"));
            return element;
        }

        public void ApplyConfig(XElement element)
        {
            this.Name = (string)element.Element("Name") ?? "--";
            this.Description = (string)element.Element("Description") ?? "--";
            if (angularVelocityObserver != null)
                angularVelocityObserver.Dispose();
            angularVelocityObserver = ObservationObserver<AngularVelocityObservation>.Create(element.Element("AngularVelocityDataSource"), OnAngularVelocityObservation);
            calculationModel.FromXElement(element.Element("CalculationModel"));
        }

        public Guid Id { get; private set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DataSource DataSource { get; private set; }

        public Color Color { get; set; }
        public TextItem TextItem { get { return null; } }

        public ICalculationViewModelFactory ViewModelFactory { get; private set; }

        /// <summary>
        /// Reads as null when there is no observer; setting goes through ObservationObserver.Update
        /// with the same callback as Create.
        /// </summary>
        public DataSource<AngularVelocityObservation> AngularVelocityDataSource
        {
            get { return angularVelocityObserver != null ? angularVelocityObserver.DataSource : null; }
            set
            {
                ObservationObserver.Update(ref angularVelocityObserver, value, OnAngularVelocityObservation);
            }
        }

        public AngularAccelerationFromFilteredVelocityCalculation CalculationModel { get { return calculationModel; } }

        public event EventHandler ConfigChanged;
        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        void OnCalculationModelChanged(object sender, EventArgs e)
        {
            NotifyConfigChanged();
        }

        /// <summary>
        /// Runs for each incoming angular velocity; the model returns null for the first sample and
        /// for samples within its minimum interval, and only non-null results are published.
        /// </summary>
        void OnAngularVelocityObservation(object sender, AngularVelocityObservation observation)
        {
            try
            {
                AngularAccelerationObservation observation2 = Add(observation);
                if (observation2 != null)
                {
                    angularAccelerationObservationDataSource.Publish(observation2);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The model keeps the last accepted sample between calls, so a sample not later than that
        /// one by more than the interval yields null.
        /// </summary>
        public AngularAccelerationObservation Add(AngularVelocityObservation observation)
        {
            return calculationModel.Add(observation);
        }

        #region lifetime
        public void Load()
        {
        }

        /// <summary>
        /// Only this method and Unload act on the observer; Load and OnUnloaded do nothing.
        /// </summary>
        public void OnLoaded()
        {
            if (angularVelocityObserver != null)
                angularVelocityObserver.Load();
        }

        public void Unload()
        {
            if (angularVelocityObserver != null)
                angularVelocityObserver.Unload();
        }

        public void OnUnloaded()
        {
        }
        #endregion
    }
}
