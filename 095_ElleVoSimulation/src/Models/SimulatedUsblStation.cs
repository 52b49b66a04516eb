/*
 * Describes one calibration station as a range and a bearing from the beacon plus a heading
 * offset. It turns these into a vessel position and heading for SimulatedUsblCal, and round-trips
 * them through XML with the Id held outside the element body.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.Simulation.Models
{
    internal class SimulatedUsblStation : IUniqueName, IXSerializable
    {
        /// <summary>
        /// Each read builds a new instance with a fixed Id, the name None, and empty range and
        /// angles.
        /// </summary>
        public static SimulatedUsblStation None => new SimulatedUsblStation(
            new Guid("EAB166B5-DBA9-4DF4-9A94-1EA019E41C97"),
            "None", Length.Empty, Angle.Empty, Angle.Empty);

        public SimulatedUsblStation(Guid id, string name, Length range, Angle bearing, Angle headingOffset)
        {
            Id = id;
            Name = name;
            Description = string.Empty;
            Range = range; // Empty for vessel OT because no beacon
            // Bearing is normalized only in this constructor; bearings read by FromXElement are
            // kept as stored.
            Bearing = bearing.NormalizePositive();
            HeadingOffset = headingOffset;
        }

        /// <summary>
        /// Id is passed in separately because FromXElement does not read the Id attribute.
        /// </summary>
        public SimulatedUsblStation(Guid id, XElement element)
        {
            Id = id;
            FromXElement(element);
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Length Range { get; set; }
        public Angle Bearing { get; set; }
        public Angle HeadingOffset { get; set; }

        public XElement ToXElement(XName name)
        {
            var element = new XElement(name);

            element.Add(new XAttribute("Id", Id));
            element.Add(new XAttribute("Name", Name));
            element.Add(new XAttribute("Description", Description));

            element.Add(Range.ToXElement("Range"));
            element.Add(Bearing.ToXElement("Bearing"));
            element.Add(HeadingOffset.ToXElement("HeadingOffset"));

            return element;
        }

        public void FromXElement(XElement element)
        {
            Name = element.GetAttributeValue("Name", string.Empty);
            Description = element.GetAttributeValue("Description", string.Empty);
            Range = new Length(element.Element("Range"));
            Bearing = new Angle(element.Element("Bearing"));
            HeadingOffset = new Angle(element.Element("HeadingOffset"));
        }

        /// <summary>
        /// Moves from the beacon by Range along Bearing, converted with ToTrue at the beacon point,
        /// so Bearing runs from the beacon to the vessel.
        /// </summary>
        public Geographic2D VesselCrp(Geographic2D beaconPoint)
        {
            return beaconPoint.MoveBy(Range, Bearing.ToTrue(beaconPoint));
        }

        /// <summary>
        /// Sums and normalizes, so PrimaryHeading 350° with offset 180° gives 170°.
        /// </summary>
        public Angle Heading(Angle primaryHeading)
        {
            return (primaryHeading + HeadingOffset).NormalizePositive();
        }
    }
}
