/*
 * Builds display and export column settings from XML and writes them back. FormattableItemFactory
 * picks a concrete item class from the "Type" value of an element, or from the runtime type of an
 * existing item when cloning. FormattableItem holds the shared settings (header, tag, output flag,
 * format, alignment, unit code, multiplier), reads them from an XElement and writes them with
 * ToXElement, so a saved item reloads through Create(XElement). The length and speed subclasses
 * add a Units alias over SelectedUnit and a list of unit choices as integer code and label pairs.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;

namespace ElleVo.Common
{
    public static class FormattableItemFactory
    {
        /// <summary>
        /// Chooses the subclass from the element's Type. The angle, position and accuracy types
        /// listed first get the plain FormattableItem, which offers no unit options.
        /// </summary>
        public static FormattableItem Create(XElement element)
        {
            var type = element.GetElementValue<OutputItem>("Type");
            switch (type)
            {
                case OutputItem.HorizontalAccuracy:
                case OutputItem.HorizontalAngle:
                case OutputItem.Latitude:
                case OutputItem.Longitude:
                case OutputItem.Pitch:
                case OutputItem.Roll:
                case OutputItem.VerticalAccuracy:
                case OutputItem.VerticalAngle:
                case OutputItem.Angle:
                    return new FormattableItem(element);
                case OutputItem.UsblCode:
                    return new StringFormattableItem(element);
                case OutputItem.VelocityXY:
                case OutputItem.VelocityX:
                case OutputItem.VelocityY:
                case OutputItem.XVelocitySigma:
                case OutputItem.YVelocitySigma:
                case OutputItem.ZVelocitySigma:
                case OutputItem.VelocityZ:
                    return new SpeedFormattableItem(element);
                case OutputItem.XAcceleration:
                case OutputItem.YAcceleration:
                case OutputItem.ZAcceleration:
                case OutputItem.XAccelerationSigma:
                case OutputItem.YAccelerationSigma:
                case OutputItem.ZAccelerationSigma:
                    return new LinearAccelerationFormattableItem(element);
                case OutputItem.PitchVelocity:
                case OutputItem.RollVelocity:
                case OutputItem.HeadingVelocity:
                case OutputItem.PitchVelocitySigma:
                case OutputItem.RollVelocitySigma:
                case OutputItem.HeadingVelocitySigma:
                    return new AngularVelocityFormattableItem(element);
                case OutputItem.PitchAcceleration:
                case OutputItem.RollAcceleration:
                case OutputItem.HeadingAcceleration:
                case OutputItem.PitchAccelerationSigma:
                case OutputItem.RollAccelerationSigma:
                case OutputItem.HeadingAccelerationSigma:
                    return new AngularAccelerationFormattableItem(element);
                case OutputItem.Count:
                    return new IntegerFormattableItem(element);
                // Every OutputItem value not named in a case lands here, so it is read as a length
                // item and goes through the unit code mapping in LengthFormattableItem.
                default:
                    return new LengthFormattableItem(element);
            }
        }

        /// <summary>
        /// Clones by runtime type, not by Type, so the copy keeps the class of its source even if
        /// its Type would map elsewhere in the XML overload. Checks run in order and the first
        /// successful cast wins; an item matching none of them becomes a plain FormattableItem.
        /// </summary>
        public static FormattableItem Create(FormattableItem other)
        {
            var integer = other as IntegerFormattableItem;
            if (integer != null)
                return new IntegerFormattableItem(integer);

            var stringType = other as StringFormattableItem;
            if (stringType != null)
                return new StringFormattableItem(stringType);

            var speed = other as SpeedFormattableItem;
            if (speed != null)
                return new SpeedFormattableItem(speed);

            var linearAcceleration = other as LinearAccelerationFormattableItem;
            if (linearAcceleration != null)
                return new LinearAccelerationFormattableItem(linearAcceleration);

            var angularVelocity = other as AngularVelocityFormattableItem;
            if (angularVelocity != null)
                return new AngularVelocityFormattableItem(angularVelocity);

            var angularAcceleration = other as AngularAccelerationFormattableItem;
            if (angularAcceleration != null)
                return new AngularAccelerationFormattableItem(angularAcceleration);

            var length = other as LengthFormattableItem;
            if (length != null)
                return new LengthFormattableItem(length);

            return new FormattableItem(other);
        }
    }

    /// <summary>
    /// Bindable column setting. Of its properties only Output raises a change notification, so
    /// views bound to the others do not see later changes.
    /// </summary>
    public class FormattableItem : BindableObject, IHaveHeader, IEquatable<FormattableItem>
    {
        private bool output;

        /// <summary>
        /// Defaults for a new item: header "--", multiplier 1 and an empty tag rather than null.
        /// </summary>
        public FormattableItem()
        {
            HeaderName = "--";
            Multiplier = 1;
            Tag = string.Empty;
        }

        /// <summary>
        /// The copy constructor skips the defaults above; every setting comes from other through
        /// UpdateFrom.
        /// </summary>
        public FormattableItem(FormattableItem other)
        {
            UpdateFrom(other);
        }

        /// <summary>
        /// Copies in place every setting that ToXElement persists; FormatOptions is not copied.
        /// Assigning Output raises its change notification even when the value is unchanged.
        /// </summary>
        public void UpdateFrom(FormattableItem other)
        {
            Type = other.Type;
            HeaderName = other.HeaderName;
            Tag = other.Tag;
            Output = other.Output;
            Alignment = other.Alignment;
            SelectedUnit = other.SelectedUnit;
            Format = other.Format;
            Multiplier = other.Multiplier;
        }

        /// <summary>
        /// Reads a saved item. Output, Format, Alignment, Tag and Multiplier use the XElement
        /// explicit conversions: a missing Output element throws, a missing Format or Alignment
        /// gives null, a missing Tag becomes an empty string and a missing Multiplier becomes 1.
        /// </summary>
        public FormattableItem(XElement xElement)
        {
            Type = xElement.GetElementValue<OutputItem>("Type");
            HeaderName = xElement.GetElementValue("Name", Type.ToString());
            Output = (bool)xElement.Element("Output");
            Format = (string)xElement.Element("Format");
            Alignment = (int?)xElement.Element("Alignment");
            Tag = (string)xElement.Element("Tag") ?? string.Empty;
            SelectedUnit = xElement.GetElementValue("UnitCode", 0);
            Multiplier = (double?)xElement.Element("Multiplier") ?? 1;
        }

        /// <summary>
        ///   Index of the item definition.
        /// </summary>
        public OutputItem Type { get; set; }

        public string Tag { get; set; }

        public string HeaderName { get; set; }

        public bool Output
        {
            get { return output; }
            set
            {
                output = value;
                NotifyOfPropertyChange("Output");
            }
        }

        public string Format { get; set; }

        public IEnumerable<string> FormatOptions { get; set; }

        public int? Alignment { get; set; }

        public int? SelectedUnit { get; set; }

        public double Multiplier { get; set; }

        /// <summary>
        /// Writes the same element names the XML constructor reads. Type is written as its enum
        /// name, and Output and Multiplier through XmlConvert, so a reload does not depend on
        /// culture. A null Format is written as an empty element and reloads as an empty string.
        /// </summary>
        public virtual XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                         new XElement("Type", Type),
                         new XElement("Name", HeaderName),
                         new XElement("Output", Output),
                         new XElement("Format", Format),
                         new XElement("Tag", Tag),
                         new XElement("Multiplier", Multiplier),
                         new XElement("UnitCode", SelectedUnit));
            // Alignment is written only when set, so an unset value reads back as null through the
            // (int?) cast.
            if (Alignment.HasValue)
                element.Add(new XElement("Alignment", Alignment));
            return element;
        }

        /// <summary>
        /// Value equality over all settings. Multiplier matches within 0.000001, so 1.0 and
        /// 1.0000005 are equal. FormatOptions is compared with object.Equals, which for sequences
        /// that do not override it means the same instance.
        /// </summary>
        public bool Equals(FormattableItem other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return output == other.output && Type == other.Type && Tag == other.Tag && HeaderName == other.HeaderName && Math.Abs(Multiplier-other.Multiplier)<0.000001 &&
                   Format == other.Format && Equals(FormatOptions, other.FormatOptions) && Alignment == other.Alignment && SelectedUnit == other.SelectedUnit;
        }
    }

    /// <summary>
    /// Length column. Units is an alias of SelectedUnit, and its codes 0, 1 and 2 are the ones
    /// listed in UnitsOptions.
    /// </summary>
    public class LengthFormattableItem : FormattableItem, IUnitFormattableItem
    {
        public LengthFormattableItem()
        {
        }

        public LengthFormattableItem(LengthFormattableItem other)
            : base(other)
        {
        }

        public LengthFormattableItem(XElement element)
            : base(element)
        {
            // Runs only when loading from XML; copies and default-built items keep their
            // SelectedUnit as given.
            SelectedUnit = BackwardsCompatibleUnits(SelectedUnit);
        }

        /// <summary>
        /// Maps codes 9001, 9002 and 9003 to 0, 1 and 2; any other code, including null, passes
        /// through unchanged. For example, a saved UnitCode of 9002 loads as 1.
        /// </summary>
        private int? BackwardsCompatibleUnits(int? unit)
        {
            if (unit == 9001)
                return 0; // metre
            if (unit == 9002)
                return 1; // foot
            if (unit == 9003)
                return 2; // US Survey Foot
            return unit;
        }

        public int? Units { get { return SelectedUnit; } set { SelectedUnit = value; } }

        public IEnumerable<Tuple<int, string>> UnitsOptions
        {
            get
            {
                yield return Tuple.Create(0, "Metre");
                yield return Tuple.Create(1, "Foot");
                yield return Tuple.Create(2, "US survey foot");
            }
        }
    }

    public class SpeedFormattableItem : FormattableItem, IUnitFormattableItem
    {
        public SpeedFormattableItem()
        {
            // The base default constructor has already run, so this only adds a starting unit code
            // of 0. The copy and XML constructors take the code from their source instead.
            SelectedUnit = 0;
        }

        public SpeedFormattableItem(SpeedFormattableItem other) : base(other)
        {
        }

        public SpeedFormattableItem(XElement element) : base(element)
        {
        }

        public int? Units
        {
            get { return SelectedUnit; }
            set { SelectedUnit = value; }
        }

        /// <summary>
        /// Built lazily on each read. Each option's first item is cast to int so the pairs share
        /// the integer code space of SelectedUnit.
        /// </summary>
        public IEnumerable<Tuple<int, string>> UnitsOptions
        {
            get
            {
                var options = Speed.SpeedUnitOfMeasureOptions;
                foreach (var item in options)
                {
                    yield return Tuple.Create((int)item.Item1, item.Item2);
                }
            }
        }
    }
}
