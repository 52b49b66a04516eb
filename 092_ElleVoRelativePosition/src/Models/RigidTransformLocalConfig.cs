/*
 * Holds the settings of the local rigid transform: a name, whether to solve in 3D and a list of
 * local reference point configs. It supports XML round-tripping, a copy constructor that copies
 * each reference config, and field-by-field equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.RelativePosition.Models
{
    class RigidTransformLocalConfig : IEquatable<RigidTransformLocalConfig>
    {
        public RigidTransformLocalConfig()
        {
            Name = "Rigid Transform (Local)";
            // Defaults to false, the value FromXElement keeps when the Solve3D element is absent.
            Solve3D = false;
            ReferencePoints = new List<RigidTransformLocalReferenceConfig>();
        }
        public RigidTransformLocalConfig(RigidTransformLocalConfig other)
        {
            Name = other.Name;
            Solve3D = other.Solve3D;
            ReferencePoints = other.ReferencePoints.Select(i => new RigidTransformLocalReferenceConfig(i)).ToList();
        }
        public string Name { get; set; }
        public bool Solve3D { get; set; }
        public List<RigidTransformLocalReferenceConfig> ReferencePoints { get; set; }
        public XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                new XElement("Name", Name),
                new XElement("Solve3D", Solve3D)
                );
            // ReferencePoints is written only when non-empty; a missing element reads back as no
            // points.
            if (ReferencePoints.Any())
            {
                var referencePoints = new XElement("ReferencePoints");
                foreach (var referencePoint in ReferencePoints)
                {
                    referencePoints.Add(referencePoint.ToXElement("ReferencePoint"));
                }
                element.Add(referencePoints);
            }
            return element;
        }

        public void FromXElement(XElement element)
        {
            // Name becomes null when its element is missing, unlike Solve3D, which keeps its
            // current value.
            Name = (string)element.Element("Name");
            Solve3D = (bool?)element.Element("Solve3D") ?? Solve3D;
            var referenceElement = element.Element("ReferencePoints");
            if (referenceElement != null)
            {
                foreach (var refElem in referenceElement.Elements("ReferencePoint"))
                {
                    try
                    {
                        // A point that throws while parsing is skipped; the others still load.
                        ReferencePoints.Add(new RigidTransformLocalReferenceConfig(refElem));
                    }
                    catch
                    {
                        //ignore
                    }
                }
            }
        }

        #region IEquatable

        /// <summary>
        /// Reference points must match in the same order, since SequenceEqual compares position by
        /// position.
        /// </summary>
        public bool Equals(RigidTransformLocalConfig other)
        {
            return
                (this.Name == other.Name) &&
                (this.Solve3D == other.Solve3D) &&
                this.ReferencePoints.SequenceEqual(other.ReferencePoints)
                ;
        }

        #endregion
    }
}
