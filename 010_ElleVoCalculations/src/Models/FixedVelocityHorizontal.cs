using ElleVo.NavViewCore.Observations;
using ElleVo.Common;
using ElleVo.Common.Units;
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;
using System;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.Calculations.Models
{
    /// <summary>
    /// Simulation strategy producing a fixed horizontal velocity.
    /// </summary>
    public class FixedVelocityHorizontal : ISimulationStrategy<VelocityHorizontalObservation>
    {
        public const string TypeName = "Fixed";

        /// <summary>
        /// Constructs an instance of the FixedVelocityHorizontal strategy.
        /// </summary>
        public FixedVelocityHorizontal()
        {
            VelocityX = Speed.FromMetersPerSecond(0.0);
            VelocityY = Speed.FromMetersPerSecond(0.0);
        }

        /// <summary>
        /// Constructs an instance of the FixedVelocityHorizontal strategy from XElement data.
        /// </summary>
        /// <param name="xElement">XElement data to load configuration from.</param>
        public FixedVelocityHorizontal(XElement xElement) : this()
        {
            // The parameterless constructor runs first, so the zero defaults are replaced here
            // with the stored values.
            VelocityX = new Speed(xElement.Element("VelocityX"));
            VelocityY = new Speed(xElement.Element("VelocityY"));
        }

        /// <summary>
        /// Creates an XElement with the current configuration in it.
        /// </summary>
        /// <param name="name">The XML name to use for this XElement.</param>
        /// <returns>Returns an XElement with the current configuration in it.</returns>
        public XElement ToXElement(XName name)
        {
            return new XElement(
                name,
                new XAttribute("Version", "1.0"),
                new XAttribute("Type", TypeName),
                VelocityX.ToXElement("VelocityX"),
                VelocityY.ToXElement("VelocityY")
                );
        }

        #region ISimulationStrategy<VelocityHorizontalObservation> Members

        public string Name
        {
            get { return "Fixed Velocity Horizontal"; }
        }

        /// <summary>
        /// Constant speed in x. System is modeled in ECEF so this is "roughly North".
        /// </summary>
        public Speed VelocityX { get; set; }

        /// <summary>
        /// Constant speed in y. System is modeled in ECEF so this is "roughly East".
        /// </summary>
        public Speed VelocityY { get; set; }

        /// <summary>
        /// Not used; always null.
        /// </summary>
        public SaveableViewModelBase ViewModel
        {
            get { return null; }
        }

        /// <summary>
        /// Performs the calculation.
        /// </summary>
        /// <param name="elapsed">The amount of time since the last calculation.</param>
        /// <returns>Returns the simulated horizontal velocity.</returns>
        public VelocityHorizontalObservation DoSimulation(TimeSpan elapsed)
        {
            // Each call returns new copies of the configured speeds, so later edits to VelocityX
            // or VelocityY do not alter earlier observations; elapsed is ignored.
            return new VelocityHorizontalObservation(
                TimeController.SystemNow,
                ReferenceFrame.Earth,
                new Speed(VelocityX),
                new Speed(VelocityY)
                );
        }
        #endregion
    }
}
