/*
 * Holds the settings for a relative-position calculation that follows a moving reference body: a
 * display name, two data source ids, a calibration and an ordered list of remote target configs.
 * The copy constructor copies the calibration and every target into new objects, so editing a copy
 * leaves the original untouched. ToXElement and FromXElement round-trip these settings through
 * XML, and a missing id element reads back as Guid.Empty. Equals compares every setting, with
 * targets matched position by position.
 */
using ElleVo.Calculations;
using ElleVo.Calculations.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.RelativePosition.Models
{
    internal class RelativePositionDynamicBodyConfig : IEquatable<RelativePositionDynamicBodyConfig>, IHaveTargetConfigs<TargetConfig>
    {
        public RelativePositionDynamicBodyConfig()
        {
            Name = "Relative position (dynamic body)";
            ReferenceBodyStateDataSourceId = Guid.Empty;
            TotalStationDataSourceId = Guid.Empty;
            // The calibration gets a fresh random id here. Its setter is private, so after
            // construction it is only ever updated in place, for example by FromXElement.
            Calibration = new Calibration(Guid.NewGuid());
            RemoteTargets = new List<TargetConfig>();
        }

        public RelativePositionDynamicBodyConfig(RelativePositionDynamicBodyConfig other)
        {
            Name = other.Name;
            ReferenceBodyStateDataSourceId = other.ReferenceBodyStateDataSourceId;
            TotalStationDataSourceId = other.TotalStationDataSourceId;
            Calibration = new Calibration(other.Calibration);
            RemoteTargets = other.RemoteTargets.Select(i => new TargetConfig(i)).ToList();
        }

        public string Name { get; set; }

        public Guid ReferenceBodyStateDataSourceId { get; set; }

        public Guid TotalStationDataSourceId { get; set; }
        
        public Calibration Calibration { get; private set; }

        public List<TargetConfig> RemoteTargets { get; set; }        

        public XElement ToXElement(XName name)
        {
            var elem = new XElement(name,
                new XElement("Name", Name),
                new XElement("TotalStationDataSourceId", TotalStationDataSourceId),
                new XElement("ReferenceBodyStateDataSourceId", ReferenceBodyStateDataSourceId),
                Calibration.ToXElement("Calibration"));

            // The RemoteTargets element is left out entirely for an empty list. On reading, its
            // absence leaves the target list as it was.
            if (RemoteTargets.Any())
            {
                var remoteTargetsElement = new XElement("RemoteTargets");
                foreach (TargetConfig target in RemoteTargets)
                {
                    remoteTargetsElement.Add(target.ToXElement("RemoteTarget"));
                }
                elem.Add(remoteTargetsElement);
            }

            return elem;
        }

        public void FromXElement(XElement element)
        {
            // Casting a missing element to string yields null, so Name becomes null rather than
            // keeping its previous value.
            Name = (string)element.Element("Name");
            ReferenceBodyStateDataSourceId = (Guid?)element.Element("ReferenceBodyStateDataSourceId") ?? Guid.Empty;
            TotalStationDataSourceId = (Guid?)element.Element("TotalStationDataSourceId") ?? Guid.Empty;
            // Loads into the existing Calibration instance instead of replacing it.
            Calibration.FromXElement(element.Element("Calibration"));
            var remoteTargetsElem = element.Element("RemoteTargets");
            if (remoteTargetsElem != null)
            {
                // Parsed targets are appended to whatever RemoteTargets already holds. Loading
                // into a config that already has targets keeps the old entries.
                foreach (XElement remoteTarget in remoteTargetsElem.Elements("RemoteTarget"))
                {
                    // A target whose constructor throws is dropped without notice, so one
                    // malformed entry cannot stop the rest from loading.
                    try { RemoteTargets.Add(new TargetConfig(remoteTarget)); } catch { }
                }
            }
        }

        public bool Equals(RelativePositionDynamicBodyConfig other)
        {
            // Targets must be equal in the same order: [A, B] does not equal [B, A].
            return Name == other.Name
               && ReferenceBodyStateDataSourceId == other.ReferenceBodyStateDataSourceId
               && TotalStationDataSourceId == other.TotalStationDataSourceId
               && Calibration.Equals(other.Calibration)
               && RemoteTargets.SequenceEqual(other.RemoteTargets);

        }
    }
}
