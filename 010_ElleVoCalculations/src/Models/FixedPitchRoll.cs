/*
 * Supplies a pitch/roll simulation that returns the same configured pitch and roll on every call,
 * stamped with the current system time, and saves or loads those two angles as a typed XML
 * element.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Models
{
    // Simulation for pitch and roll
    public class FixedPitchRoll : ISimulationStrategy<PitchRollObservation>
    {
        /// <summary>
        /// ToXElement writes this value as the Type attribute, and PitchRollSourceFactory compares
        /// a nested simulated strategy's Type against it to choose this class.
        /// </summary>
        public const string TypeName = "Fixed";

        public FixedPitchRoll()
        {
            Pitch = Roll = Angle.Empty;
        }

        /// <summary>
        /// Expects the Pitch and Roll child elements written by ToXElement; the chained constructor
        /// runs first, then both angles are replaced from the XML.
        /// </summary>
        public FixedPitchRoll(XElement xElement) : this()
        {
            Pitch = new Angle(xElement.Element("Pitch"));
            Roll = new Angle(xElement.Element("Roll"));
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("Version", "1.0"),
                new XAttribute("Type", TypeName),
                Pitch.ToXElement("Pitch"),
                Roll.ToXElement("Roll")
                );
        }

        public string Name
        {
            get
            {
                return "Fixed Pitch/Roll";
            }
        }

        public Angle Pitch { get; set; }

        public Angle Roll { get; set; }

        public SaveableViewModelBase ViewModel => null;

        public PitchRollObservation DoSimulation(TimeSpan elapsed)
        {
            // The elapsed time is not used, so every call gives the same Pitch and Roll; only the
            // timestamp changes.
            return new PitchRollObservation(Common.Time.TimeController.SystemNow, new Angle(Pitch), new Angle(Roll), Angle.FromDegrees(0), Angle.FromDegrees(0));
        }
    }

}
