/*
 * Builds angle sources from XML. The factory reads the Type attribute and passes the element to
 * the matching class. The constant variant stores one angle and returns it for every request. A
 * missing element or Value child gives Angle.Empty instead of failing.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using System;
using System.Xml.Linq;

namespace ElleVo.Simulation.Models
{
    internal static class ObservableAngleFactory
    {
        public static IObservableAngle Create(XElement element)
        {
            if(element == null)
            {
                return ObservableConstantAngle.Create(Angle.Empty);
            }

            var type = (string)element.Attribute("Type");
            // Any Type other than nameof(ObservableObservationAngle) falls to the constant
            // variant, and so does a missing attribute.
            switch(type)
            {
                case nameof(ObservableObservationAngle):
                    return ObservableObservationAngle.Create(element);
                case nameof(ObservableConstantAngle):
                default:
                    return ObservableConstantAngle.Create(element);
            }
        }
    }

    internal class ObservableConstantAngle : IObservableAngle, IDisposable
    {
        public static ObservableConstantAngle Create(Angle value)
        {
            return new ObservableConstantAngle(value);
        }

        public static ObservableConstantAngle Create(XElement element)
        {
            var result = new ObservableConstantAngle();
            result.FromXElement(element);
            return result;
        }
        public ObservableConstantAngle(Angle? value = null)
        {
            AngleValue = value ?? Angle.Empty;
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("Type", nameof(ObservableConstantAngle)),
                AngleValue.ToXElement("Value"));
        }

        public void FromXElement(XElement element)
        {
            if(element == null)
            {
                // A null element keeps the angle set by the constructor, which is Angle.Empty.
                return;
            }

            AngleValue = (Angle?)element.Element("Value") ?? Angle.Empty;
        }

        public Angle AngleValue { get; private set; }

        /// <summary>
        /// Load and Dispose have nothing to do, because the value is fixed once it has been read.
        /// </summary>
        public void Load()
        {
        }

        /// <summary>
        /// maxAge is ignored, so the stored angle never ages.
        /// </summary>
        public Angle GetAngle(TimeSpan maxAge)
        {
            return AngleValue;
        }

        public void Dispose()
        {
        }
    }
}
