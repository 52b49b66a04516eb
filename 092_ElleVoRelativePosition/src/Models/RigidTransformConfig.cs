/*
 * Holds the settings of the geographic rigid transform: a name, the id of the body-state source to
 * follow and a list of reference point configs. ToXElement and FromXElement move them to and from
 * XML, the copy constructor copies each reference config through its own copy constructor, and
 * Equals compares every field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.RelativePosition.Models
{
    class RigidTransformConfig : IEquatable<RigidTransformConfig>
    {
        public RigidTransformConfig()
        {
            Name = "Rigid Body Transform";
            // Guid.Empty until a source is chosen; UpdateConfig looks the source up by this id.
            ReferenceBodyStateDataSourceId = Guid.Empty;
            ReferencePoints = new List<RigidTransformReferenceConfig>();
        }
        public RigidTransformConfig(RigidTransformConfig other)
        {
            Name = other.Name;
            ReferenceBodyStateDataSourceId = other.ReferenceBodyStateDataSourceId;
            ReferencePoints = other.ReferencePoints.Select(i => new RigidTransformReferenceConfig(i)).ToList();
        }
        public string Name { get; set; }
        public Guid ReferenceBodyStateDataSourceId { get; set; }
        public List<RigidTransformReferenceConfig> ReferencePoints { get; set; }
        public XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                new XElement("Name", Name),
                new XElement("ReferenceBodyStateDataSource", ReferenceBodyStateDataSourceId)
                );
            // The ReferencePoints element is written only when the list has entries; reading
            // treats a missing element as no points.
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
            // A null element leaves the current values unchanged.
            if (element == null)
            {
                return;
            }

            // A missing Name element gives null, and a missing source element gives Guid.Empty.
            Name = (string)element.Element("Name");
            ReferenceBodyStateDataSourceId = (Guid?)element.Element("ReferenceBodyStateDataSource") ?? Guid.Empty;
            var referenceElement = element.Element("ReferencePoints");
            if (referenceElement != null)
            {
                foreach (var refElem in referenceElement.Elements("ReferencePoint"))
                {
                    try
                    {
                        // A point whose XML fails to parse is skipped, and the rest still load.
                        ReferencePoints.Add(new RigidTransformReferenceConfig(refElem));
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
        /// SequenceEqual is order-sensitive, so the same points in another order compare unequal.
        /// </summary>
        public bool Equals(RigidTransformConfig other)
        {
            return
                (Name == other.Name) &&
                (ReferenceBodyStateDataSourceId == other.ReferenceBodyStateDataSourceId) &&
                ReferencePoints.SequenceEqual(other.ReferencePoints)
                ;
        }

        #endregion
    }
}
