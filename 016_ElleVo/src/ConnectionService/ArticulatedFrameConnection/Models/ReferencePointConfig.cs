/*
 * Holds the settings of one reference point on a frame: a Guid, a name, a description and an X, Y,
 * Z offset as Lengths, which LeverArm also offers as one Engineering3D. The settings are saved and
 * loaded through XML child elements named after the properties, copied field by field, and
 * compared by value inside FrameConfig.Equals.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.Models {
    [DebuggerDisplay("{Name} {X}, {Y}, {Z}")]
    class ReferencePointConfig : IEquatable<ReferencePointConfig> {
        /// <summary>
        /// The Id cast throws when the Id child is missing, so loaded points keep their saved
        /// identity; FromXElement then reads the same Id again.
        /// </summary>
        public static ReferencePointConfig Create(XElement element) {
            ReferencePointConfig config = new ReferencePointConfig((Guid) element.Element(nameof(Id)));
            config.FromXElement(element);

            return config;
        }

        /// <summary>
        /// Besides a name from IncrementAlphanumeric, the new point copies the last point's
        /// offsets, so it starts where that one sits; with no items it gets the defaults and a
        /// fresh Id.
        /// </summary>
        public static ReferencePointConfig CreateNext(IEnumerable<ReferencePointConfig> existing) {
            ReferencePointConfig newItem = new ReferencePointConfig();

            ReferencePointConfig lastItem = existing.LastOrDefault();
            if (lastItem == null) {
                return newItem;
            }

            newItem.Name = lastItem.Name.IncrementAlphanumeric();
            newItem.X = lastItem.X;
            newItem.Y = lastItem.Y;
            newItem.Z = lastItem.Z;

            return newItem;
        }

        /// <summary>
        /// Applies the same rule to the selected item; a null selection gives the defaults.
        /// </summary>
        public static ReferencePointConfig CreateNext(ReferencePointConfig selectedItem) {
            ReferencePointConfig newItem = new ReferencePointConfig();

            if (selectedItem == null) {
                return newItem;
            }

            newItem.Name = selectedItem.Name.IncrementAlphanumeric();
            newItem.X = selectedItem.X;
            newItem.Y = selectedItem.Y;
            newItem.Z = selectedItem.Z;

            return newItem;
        }

        public ReferencePointConfig() : this(Guid.NewGuid()) {
        }

        public ReferencePointConfig(Guid id) {
            Id = id;
            Name = "Frame";
            Description = string.Empty;
            X = Length.Empty;
            Y = Length.Empty;
            Z = Length.Empty;
        }

        public ReferencePointConfig(ReferencePointConfig other) {
            Id = other.Id;
            Name = other.Name;
            Description = other.Description;
            X = other.X;
            Y = other.Y;
            Z = other.Z;
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public Length X { get; set; }

        public Length Y { get; set; }

        public Length Z { get; set; }

        public Engineering3D LeverArm => new Engineering3D(X, Y, Z);

        public XElement ToXElement(XName name) {
            return new XElement(name,
                                new XElement(nameof(Id), Id),
                                new XElement(nameof(Name), Name),
                                new XElement(nameof(Description), Description),
                                X.ToXElement(nameof(X)),
                                Y.ToXElement(nameof(Y)),
                                Z.ToXElement(nameof(Z))
                               );
        }

        /// <summary>
        /// Every child is optional and keeps the current value when missing; Id text that is
        /// present but is not a valid Guid throws a FormatException from the cast.
        /// </summary>
        public void FromXElement(XElement element) {
            if (element == null) {
                return;
            }

            Id = (Guid?) element.Element(nameof(Id)) ?? Id;
            Name = (string) element.Element(nameof(Name)) ?? Name;
            Description = (string) element.Element(nameof(Description)) ?? Description;
            X = (Length?) element.Element(nameof(X)) ?? X;
            Y = (Length?) element.Element(nameof(Y)) ?? Y;
            Z = (Length?) element.Element(nameof(Z)) ?? Z;
        }

        /// <summary>
        /// All fields take part: offsets are compared through the Length == operator and strings by
        /// ordinal comparison.
        /// </summary>
        public bool Equals(ReferencePointConfig other) {
            if (other == null) {
                return false;
            }

            if (ReferenceEquals(this, other)) {
                return true;
            }

            return Id.Equals(other.Id)
                   && Name == other.Name
                   && Description == other.Description
                   && X == other.X
                   && Y == other.Y
                   && Z == other.Z;
        }
    }
}
