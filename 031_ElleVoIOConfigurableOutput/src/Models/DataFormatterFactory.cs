/*
 * Builds the formatter that matches a value, either from a live observable property or from a
 * stored XML element. The property overload compares the property's declared type against a fixed
 * list. It wraps the property in a RealTimeProperty, so the formatter reads current values through
 * its data provider. The XML overload picks the class by the element's Type attribute and hands
 * the whole element to that class's XElement constructor to restore its settings. Each of the
 * twenty classes the first overload can create has a name the second overload accepts.
 */
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.IO.ConfigurableOutput.Models
{
    /// <summary>
    /// A factory for creating instances of the different formatter types.
    /// </summary>
    public static class DataFormatterFactory
    {
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="property">The source property.</param>
        /// <returns>The new instance.</returns>
        public static DataFormatter Create(IObservableProperty property)
        {
            // Matching uses exact type equality, so a derived type or a nullable type such as
            // bool? does not match its underlying type here. For example, a property declared as
            // Angle yields an AngleFormatter that starts in degrees with the format d.dd.
            if (property.Descriptor.PropertyType == typeof(Length))
                return new LengthFormatter(new RealTimeProperty(property));

            if (property.Descriptor.PropertyType == typeof(Angle))
                return new AngleFormatter(new RealTimeProperty(property));

            if (property.Descriptor.PropertyType == typeof(Geographic2D))
                return new Geographic2DFormatter(new RealTimeProperty(property));

            if (property.Descriptor.PropertyType == typeof(Projected2D))
                return new Projected2DFormatter(new RealTimeProperty(property));

            if (property.Descriptor.PropertyType == typeof(DateTime))
                return new DateTimeFormatter(new RealTimeProperty(property));

            if (property.Descriptor.PropertyType == typeof(Speed))
                return new SpeedFormatter(new RealTimeProperty(property));

            if (property.Descriptor.PropertyType == typeof(LinearAcceleration))
                return new LinearAccelerationFormatter(new RealTimeProperty(property));

            if (property.Descriptor.PropertyType == typeof(AngularVelocity))
                return new AngularVelocityFormatter(new RealTimeProperty(property));

            if (property.Descriptor.PropertyType == typeof(AngularAcceleration))
                return new AngularAccelerationFormatter(new RealTimeProperty(property));

            // double and int have separate branches, so a property of type float or long matches
            // nothing here and falls through to null.
            if (property.Descriptor.PropertyType == typeof(double))
                return new OutputDoubleFormatter(new RealTimeProperty(property));

            if (property.Descriptor.PropertyType == typeof(Density))
                return new DensityFormatter(new RealTimeProperty(property));

            if (property.Descriptor.PropertyType == typeof(Pressure))
                return new PressureFormatter(new RealTimeProperty(property));
            
            if (property.Descriptor.PropertyType == typeof(Force))
                return new ForceFormatter(new RealTimeProperty(property));
            
            if (property.Descriptor.PropertyType == typeof(int))
                return new OutputIntFormatter(new RealTimeProperty(property));

            if (property.Descriptor.PropertyType == typeof(TimeSpan))
                return new TimeSpanFormatter(new RealTimeProperty(property));

            if (property.Descriptor.PropertyType == typeof(string))
                return new StringFormatter(new RealTimeProperty(property));
            
            if (property.Descriptor.PropertyType == typeof(Temperature))
                return new TemperatureFormatter(new RealTimeProperty(property));
            
            if (property.Descriptor.PropertyType == typeof(Conductivity))
                return new ConductivityFormatter(new RealTimeProperty(property));

            // A bool property is written by BooleanFormatter as 1 for true and 0 for false. It is
            // written as an empty string when the provider returns no value.
            if (property.Descriptor.PropertyType == typeof(bool))
                return new BooleanFormatter(new RealTimeProperty(property));

            if (property.Descriptor.PropertyType == typeof(MagneticField))
                return new MagneticFieldFormatter(new RealTimeProperty(property));

            // Callers must handle null, which is returned for any property type not listed above
            // instead of raising an error.
            return null;
        }

        /// <summary>
        /// Creates a new instance from XML.
        /// </summary>
        /// <param name="xElement">The Xml element to use.</param>
        /// <returns>The new instance.</returns>
        public static DataFormatter Create(XElement xElement)
        {
            // The element must carry a Type attribute. Without one, Attribute returns null and
            // reading Value throws before any branch is tried.
            var type = xElement.Attribute("Type").Value;

            // Names are compared with ordinal, case-sensitive string equality, so each literal
            // must match its class name exactly. If a formatter class is renamed, its literal here
            // must change too, or previously stored XML naming that class will no longer load.
            if (type == "StringFormatter")
                return new StringFormatter(xElement);
            
            if (type == "LengthFormatter")
                return new LengthFormatter(xElement);
            
            if (type == "AngleFormatter")
                return new AngleFormatter(xElement);
            
            if (type == "Geographic2DFormatter")
                return new Geographic2DFormatter(xElement);
            
            if (type == "Projected2DFormatter")
                return new Projected2DFormatter(xElement);
            
            if (type == "DateTimeFormatter")
                return new DateTimeFormatter(xElement);
            
            if (type == "SpeedFormatter")
                return new SpeedFormatter(xElement);
            
            // Plain double and int values map to the Output-prefixed classes, so the stored names
            // carry that prefix rather than the value type's name.
            if (type == "OutputDoubleFormatter")
                return new OutputDoubleFormatter(xElement);
            
            if (type == "LinearAccelerationFormatter")
                return new LinearAccelerationFormatter(xElement);
            
            if (type == "AngularVelocityFormatter")
                return new AngularVelocityFormatter(xElement);
            
            if (type == "AngularAccelerationFormatter")
                return new AngularAccelerationFormatter(xElement);
            
            if (type == "PressureFormatter")
                return new PressureFormatter(xElement);

            if (type == "DensityFormatter")
                return new DensityFormatter(xElement);
            
            if (type == "ForceFormatter")
                return new ForceFormatter(xElement);

            if (type == "OutputIntFormatter")
                return new OutputIntFormatter(xElement);
            
            if (type == "TimeSpanFormatter")
                return new TimeSpanFormatter(xElement);

            if (type == "TemperatureFormatter")
                return new TemperatureFormatter(xElement);

            if (type == "ConductivityFormatter")
                return new ConductivityFormatter(xElement);
            
            if (type == "BooleanFormatter")
                return new BooleanFormatter(xElement);

            if (type == "MagneticFieldFormatter")
                return new MagneticFieldFormatter(xElement);

            // An unrecognised name throws ArgumentOutOfRangeException, with the name passed as the
            // parameter-name argument. This differs from the property overload, which returns null
            // for an unknown type.
            throw new ArgumentOutOfRangeException(type);
        }
    }
}
