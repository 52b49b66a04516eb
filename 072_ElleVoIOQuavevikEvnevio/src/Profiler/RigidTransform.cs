/*
 * Holds a mounting transform made of three Length offsets and three Angle rotations, with XML
 * round-tripping, copying, equality and validity checks. The rotation quaternion and the
 * translation are computed on first read and cached in Lazy fields. A setter clears the matching
 * cache only when its value actually changes, so the next read rebuilds it. Offsets affect only
 * the translation cache and angles only the rotation cache, so changing one kind leaves the other
 * cached.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.QuavevikEvnevio.Profiler
{
    class RigidTransform : IEquatable<RigidTransform>
    {
        private Length xOffset;
        private Length yOffset;
        private Length zOffset;
        private Angle xRotation;
        private Angle yRotation;
        private Angle zRotation;
        /// <summary>
        /// Null means the cached value is stale or has never been built; the Rotation and
        /// Translation getters rebuild it.
        /// </summary>
        private Lazy<Quaternion> rotation;
        private Lazy<Translation> translation;

        public RigidTransform()
        {
            YOffset = ZOffset = XOffset = Length.EmptyDistance;
            // With all angles at Angle.Empty, ToQuaternion takes its identity shortcut until one
            // is set.
            YRotation = ZRotation = XRotation = Angle.Empty;
        }

        public RigidTransform(RigidTransform other)
        {
            // Copies every component of other; other must not be null, since it is dereferenced
            // directly.
            UpdateFrom(other);
        }

        /// <summary>
        /// Parses a transform from XML, returning null for a null element or when parsing throws,
        /// so callers get null instead of an exception.
        /// </summary>
        public static explicit operator RigidTransform(XElement element)
        {
            if (element == null)
            {
                return null;
            }
            try
            {
                var val = new RigidTransform();
                val.FromXElement(element);
                return val;
            }
            catch
            {
                return null;
            }
        }

        public void UpdateFrom(RigidTransform other)
        {
            XOffset = new Length(other.XOffset);
            YOffset = new Length(other.YOffset);
            ZOffset = new Length(other.ZOffset);
            XRotation = new Angle(other.XRotation);
            YRotation = new Angle(other.YRotation);
            ZRotation = new Angle(other.ZRotation);
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                XOffset.ToXElement("XOffset"),
                YOffset.ToXElement("YOffset"),
                ZOffset.ToXElement("ZOffset"),
                XRotation.ToXElement("XRotation"),
                YRotation.ToXElement("YRotation"),
                ZRotation.ToXElement("ZRotation")
            );
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }
            // Each component is read on its own; where the nullable cast gives null, the current
            // value is kept, so a partial element overrides only the components that resolve.
            XOffset = (Length?)element.Element("XOffset") ?? XOffset;
            YOffset = (Length?)element.Element("YOffset") ?? YOffset;
            ZOffset = (Length?)element.Element("ZOffset") ?? ZOffset;
            XRotation = (Angle?)element.Element("XRotation") ?? XRotation;
            YRotation = (Angle?)element.Element("YRotation") ?? YRotation;
            ZRotation = (Angle?)element.Element("ZRotation") ?? ZRotation;
        }

        public Length XOffset
        {
            get => xOffset;
            set
            {
                // Skipping an equal value keeps the cached translation; a real change drops it for
                // the next Translation read.
                if (xOffset == value)
                {
                    return;
                }
                xOffset = value;
                translation = null;
            }
        }

        public Length YOffset
        {
            get => yOffset;
            set
            {
                if (yOffset == value)
                {
                    return;
                }
                yOffset = value;
                translation = null;
            }
        }

        public Length ZOffset
        {
            get => zOffset;
            set
            {
                if (zOffset == value)
                {
                    return;
                }
                zOffset = value;
                translation = null;

            }
        }

        public Angle XRotation
        {
            get => xRotation;
            set
            {
                // Skipping an equal value keeps the cached quaternion; a real change drops it for
                // the next Rotation read.
                if (xRotation == value)
                {
                    return;
                }
                xRotation = value;
                rotation = null;
            }
        }

        public Angle YRotation
        {
            get => yRotation;
            set
            {
                if (yRotation == value)
                {
                    return;
                }
                yRotation = value;
                rotation = null;
            }
        }

        public Angle ZRotation
        {
            get => zRotation;
            set
            {
                if (zRotation == value)
                {
                    return;
                }
                zRotation = value;
                rotation = null;
            }
        }

        private Quaternion ToQuaternion()
        {
            // If all three angles are empty, the result is the identity; otherwise Create312
            // receives each angle's Inverse().
            return (XRotation==Angle.Empty && YRotation==Angle.Empty && ZRotation==Angle.Empty)
                    ? Quaternion.Identity
                    : Quaternion.Create312(XRotation.Inverse(), YRotation.Inverse(), ZRotation.Inverse());
        }

        /// <summary>
        /// On a cache miss, a new Lazy is created and read at once, so the quaternion is computed
        /// within the getter call that found the cache stale.
        /// </summary>
        public Quaternion Rotation => rotation == null 
            ? (rotation = new Lazy<Quaternion>(ToQuaternion)).Value
            : rotation.Value;

        public Translation Translation
        {
            get
            {
                if (translation == null)
                {
                    // This shortcut returns without filling the cache, so the check runs again on
                    // every read while all offsets stay empty.
                    if (XOffset == Length.Empty && YOffset == Length.Empty && ZOffset == Length.Empty)
                    {
                        return Translation.Zero;
                    }

                    translation = new Lazy<Translation>(() =>
                    {
                        // Offsets are converted to metres on the first read after a change, not
                        // when they are set.
                        return new Translation(
                            XOffset.Metres,
                            YOffset.Metres,
                            ZOffset.Metres
                            );
                    });
                }
                return translation.Value;
            }
        }

        public bool Equals(RigidTransform other)
        {
            // A null comparand is never equal; otherwise all six components must match.
            if (other == null)
            {
                return false;
            }

            return XOffset == other.XOffset
                && YOffset == other.YOffset
                && ZOffset == other.ZOffset
                && XRotation == other.XRotation
                && YRotation == other.YRotation
                && ZRotation == other.ZRotation;
        }

        public bool IsValid()
        {
            // True only when every offset and every angle reports IsValid.
            return (
                 XOffset.IsValid &&
                 YOffset.IsValid &&
                 ZOffset.IsValid &&
                 XRotation.IsValid &&
                 YRotation.IsValid &&
                 ZRotation.IsValid
                );
        }

        public override string ToString()
        {
            return $"rx: {XRotation}, ry:{YRotation}, rz:{ZRotation}, o/s: x:{XOffset}, y:{YOffset}, z:{ZOffset}";
        }
    }
}
