/*
 * Simulates a force reading published as a ForceObservation through a data source created for
 * FishingGear observations. When AutoPayout is on, each step adds Rate times the seconds since the
 * previous step to Force. Rate is clamped to 0 to 400 metric ton force, so the force can only grow
 * or hold. The XElement constructor reads the Force, Rate and AutoPayout elements that ToXElement
 * writes, and no noise is applied.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Units;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Simulation.Models
{
    // A simulated force data source.
    internal class SimulatedForce : SimulationStrategyBase
    {
        public const string DefaultName = "Simulated Force";
        public const string DefaultTypeName = "Force";
        private static readonly Force MaxSpeed = Force.FromMetricTonForce(400);
        private static readonly Force DefaultForce = Force.FromMetricTonForce(0);

        /// <summary>
        /// Elapsed seconds at the previous step, updated on every call, which turns the elapsed
        /// value into a per-step interval.
        /// </summary>
        private double prevElapsedSeconds;
        private Force force;
        private Force rate;
        private bool autoPayout;

        public SimulatedForce()
        {
            TypeName = DefaultTypeName;
            Id = Guid.NewGuid();
            Name = DefaultName;
            Force = DefaultForce;
            Rate = DefaultForce;
            DataSource = DataSourceFactory.CreateForObservations(this, ObservationType.FishingGear);
        }

        public SimulatedForce(XElement element) : this()
        {
            FromXElement(element);
            // The force is read from the element named by DefaultTypeName, matching ToXElement.
            Force = new Force(element.Element(DefaultTypeName));
            Rate = new Force(element.Element(nameof(Rate)));
            AutoPayout = (bool?)element.Element(nameof(AutoPayout)) ?? false;
            DataSource = DataSourceFactory.CreateForObservations(this, ObservationType.FishingGear);
        }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            element.Add(
                Force.ToXElement(DefaultTypeName),
                Rate.ToXElement(nameof(Rate)),
                new XElement(nameof(AutoPayout), AutoPayout)
            );
            return element;
        }

        public Force Force
        {
            get => force;
            set
            {
                force = value;
                OnPropertyChanged(nameof(Force));
            }
        }

        public Force Rate
        {
            get => rate;
            set
            {
                // Negative rates become Zero and anything above 400 metric ton force becomes 400.
                rate = MathHelpers.Clamp(value, Force.Zero, MaxSpeed);
            }
        }

        public bool AutoPayout
        {
            get => autoPayout;
            set
            {
                if (value != autoPayout)
                {
                    autoPayout = value;
                }
            }
        }

        public override void DoSimulation(TimeSpan elapsed)
        {
            var deltaForce = 0.0;
            if (autoPayout)
            {
                // Calculate the force change since the previous sim.
                deltaForce = rate.Value * (elapsed.TotalSeconds - prevElapsedSeconds);
            }

            prevElapsedSeconds = elapsed.TotalSeconds;
            if (force.IsValid)
            {
                // The force is rebuilt in the display unit on every valid step, even when
                // deltaForce is 0, so Force change notification fires each step.
                Force = new Force(force.Value + deltaForce, ForcePreferences.DisplayForceUoM);
            }
            var elapsedTime = TimeController.SystemNow;
            // The field holds the value just updated above, or the unchanged value if it was
            // invalid.
            DataSource.PublishObservation(new ForceObservation(elapsedTime, force));
        }
    }
}
