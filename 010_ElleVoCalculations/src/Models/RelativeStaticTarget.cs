/*
 * A target placed at a fixed lever-arm offset. CalculateRelative subtracts LeverArm from a given
 * position, and PublishLeverArm pushes lever-arm observations into a child of the target's data
 * source. It can be built from an id, a RelativeStaticTargetConfig or XML, and ToXElement writes
 * the same LeverArm element that the XML constructor reads.
 */
using ElleVo.Common.Coordinates;
using ElleVo.NavViewCore.Observations;
using System;
using System.Xml.Linq;

namespace ElleVo.Calculations.Models
{
    public class RelativeStaticTarget : Target, IEquatable<RelativeStaticTarget>
    {
        private readonly DataSource<LeverArmObservation> relativeLeverArmDataSource;

        public RelativeStaticTarget(Guid id) : base(id)
        {
            // Child data source named "Relative Lever Arm" under the DataSource created by the
            // Target constructor.
            relativeLeverArmDataSource = DataSource.AddChild<LeverArmObservation>("Relative Lever Arm");
            LeverArm = new Engineering3D(Engineering3D.Zero);
        }

        public RelativeStaticTarget(RelativeStaticTargetConfig config) : this(config.Id)
        {
            ApplyConfig(config);
        }

        /// <summary>
        /// This path chains to the base XML constructor rather than the id one, so it must create
        /// the child data source itself. Engineering3D.Zero is passed as the fallback for the
        /// LeverArm element.
        /// </summary>
        public RelativeStaticTarget(XElement element) : base(element)
        {
            relativeLeverArmDataSource = DataSource.AddChild<LeverArmObservation>("Relative Lever Arm");
            LeverArm = new Engineering3D(element.Element("LeverArm"), Engineering3D.Zero);
        }
        public override XElement ToXElement(XName name)
        {
            var e = base.ToXElement(name);
            e.Add(LeverArm.ToXElement("LeverArm"));
            return e;
        }

        public Engineering3D LeverArm { get; private set; }


        /// <summary>
        /// The base copies the common fields. The lever arm changes only when the config is a
        /// RelativeStaticTargetConfig; for any other TargetConfig the current lever arm is kept.
        /// </summary>
        public override void ApplyConfig(TargetConfig config)
        {
            base.ApplyConfig(config);

            if (config is RelativeStaticTargetConfig sstc)
            {
                LeverArm = new Engineering3D(sstc.LeverArm);
            }
        }

        public bool Equals(RelativeStaticTarget other)
        {
            return base.Equals(other) && LeverArm.Equals(other.LeverArm);
        }

        public void Update(string name, string description, Engineering3D value)
        {
            // A null value cancels the whole update, so name and description are not changed
            // either.
            if (value == null)
                return;

            Name = name;
            Description = description;
            LeverArm = new Engineering3D(value);
        }

        public Engineering3D CalculateRelative(Engineering3D input)
        {
            return input - LeverArm;
        }

        public void PublishLeverArm(TimeSpan systemTime, Engineering3D leverArm)
        {
            relativeLeverArmDataSource.Publish(new LeverArmObservation(systemTime, leverArm));
        }
    }
}
