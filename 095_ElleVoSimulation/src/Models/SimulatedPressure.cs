/*
 * Simulates a pressure sensor that publishes one noisy observation per simulation step.
 * DoSimulation can drift the stored Pressure by Rate per second of elapsed time, then adds
 * Gaussian noise scaled by StdDev before publishing. The setters clamp their input and raise
 * config-change notifications only when the value differs. The XML constructor restores these
 * values after the id constructor has set defaults and created the data source.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using ElleVo.Simulation;
using System;
using System.Xml.Linq;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Common.Helpers;

namespace ElleVo.Simulation.Models
{
    internal class SimulatedPressure : SimulationStrategyBase
    {
        #region Defaults and Constants

        private static readonly double MaxSpeed = 100.0;
        private static readonly double MinSpeed = -100.0;

        private static readonly Pressure DefaultPressure = Pressure.Zero;
        private static readonly Pressure DefaultStdDev = Pressure.Zero;

        public const string DefaultName = "Simulated Pressure";
        public const string DefaultTypeName = "Pressure";

        #endregion

        #region Fields

        DataSource<PressureObservation> dataSource;
        /// <summary>
        /// Elapsed seconds at the previous step. It turns the cumulative elapsed time into a
        /// per-step delta for the ascent.
        /// </summary>
        double prevElapsedSeconds;

        private GaussianRandom gaussianRandom;
        private Pressure presssure;
        private double rate;
        private bool autoAscend;
        private Pressure stdDev;

        #endregion

        #region ctor

        public SimulatedPressure()
            : this(Guid.NewGuid())
        {
        }

        public SimulatedPressure(Guid id)
        {
            Id = id;
            TypeName = DefaultTypeName;
            int index = Environment.TickCount;
            gaussianRandom = new GaussianRandom(new Random(index));

            Name = DefaultName;
            Pressure = DefaultPressure;
            StdDev = DefaultStdDev;
            Rate = 0.0;

            dataSource = new DataSource<PressureObservation>(this, null);
            DataSource = dataSource;
        }

        /// <summary>
        /// The Id attribute must be present, because the explicit Guid conversion throws when it is
        /// missing. A missing Rate element keeps the 0.0 set by the chained constructor.
        /// </summary>
        public SimulatedPressure(XElement element)
            : this((Guid)element.Attribute("Id"))
        {
            FromXElement(element);
            Pressure = new Pressure(element.Element(DefaultTypeName));
            Rate = (double?)element.Element("Rate") ?? Rate;
            AutoAscend = (bool?)element.Element("AutoAscend") ?? false;
            StdDev = new Pressure(element.Element("StdDev"), DefaultStdDev);
        }

        #endregion

        #region IXSerializable

        public override XElement ToXElement(XName name)
        {
            var xElement = base.ToXElement(name);
            xElement.Add(
                Pressure.ToXElement(DefaultTypeName),
                new XElement("Rate", Rate),
                new XElement("AutoAscend", AutoAscend),
                StdDev.ToXElement("StdDev")
                );
            return xElement;
        }

        #endregion

        #region Properties
        public Pressure Pressure
        {
            get
            {
                return presssure;
            }
            set
            {
                if (presssure != value)
                {
                    presssure = value;
                    NotifyConfigChanged();
                    OnPropertyChanged(DefaultTypeName);
                }
            }
        }

        /// <summary>
        /// The stored value is clamped to ±100, so setting 150 stores 100. The change test compares
        /// the unclamped input against the stored value.
        /// </summary>
        public double Rate
        {
            get
            {
                return rate;
            }
            set
            {
                if (rate != value)
                {
                    rate = MathHelpers.Clamp(value, MinSpeed, MaxSpeed);
                    NotifyConfigChanged();
                }
            }
        }

        public bool AutoAscend
        {
            get
            {
                return autoAscend;
            }
            set
            {
                if (value != autoAscend)
                {
                    autoAscend = value;
                    NotifyConfigChanged();
                }
            }
        }

        /// <summary>
        /// Held between zero and 25 dbar. It scales unit Gaussian noise and is also reported in
        /// each published observation.
        /// </summary>
        public Pressure StdDev
        {
            get
            {
                return stdDev;
            }
            set
            {
                if (stdDev != value)
                {
                    stdDev = MathHelpers.Clamp(value, Pressure.Zero, Pressure.FromDecibars(25));
                    NotifyConfigChanged();
                }
            }
        }
        #endregion

        #region IConnectable

        public override void DoSimulation(TimeSpan elapsed)
        {
            if (autoAscend)
            {
                // When elapsed time goes backwards, the delta is measured from zero instead of
                // becoming negative.
                if (elapsed.TotalSeconds < prevElapsedSeconds)
                    prevElapsedSeconds = 0;
                // The delta is added to the value in the display unit. With Rate 0.5 and elapsed
                // moving from 10 s to 12 s, the display value rises by 1.0. An invalid pressure is
                // left unchanged.
                var ascentDeltaMeters = rate * (elapsed.TotalSeconds - prevElapsedSeconds);
                if(presssure.IsValid)
                    Pressure = new Pressure(presssure.DisplayPressureValue + ascentDeltaMeters, PressurePreferences.DisplayPressureUoM);
            }

            // Updated even when AutoAscend is off, so switching it on later measures from the last
            // step rather than from zero.
            prevElapsedSeconds = elapsed.TotalSeconds;

            var now = TimeController.SystemNow;
            // With the default zero StdDev the noise term is zero and the published value equals
            // Pressure.
            Pressure noisyValue = StdDev * gaussianRandom.NextGaussian(0.0, 1.0);
            dataSource.Publish(new PressureObservation(now, Pressure + noisyValue, StdDev));
        }
        #endregion

    }
}
