/*
 * Holds the settings of a static relative-position calculation: name, instrument height, total
 * station data source id, backsight and occupation guidance point ids, and remote target configs.
 * ToXElement and FromXElement carry them through XML, the copy constructor builds a new list of
 * targets, and Equals compares every setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Calculations;
using ElleVo.Calculations.Models;
using ElleVo.Common;
using ElleVo.Common.Units;

namespace ElleVo.RelativePosition.Models
{
    internal class RelativePositionStaticConfig : IEquatable<RelativePositionStaticConfig>, IHaveTargetConfigs<TargetConfig>
    {
        public RelativePositionStaticConfig()
        {
            Name = "Relative Position (static)";
            HeightOfInstrument = Length.EmptyDistance;
            TotalStationDataSourceId = Guid.Empty;
            BacksightGuidancePointId = Guid.Empty;
            OccupationGuidancePointId = Guid.Empty;
            RemoteTargets = new List<TargetConfig>();
        }

        /// <summary>
        /// Each TargetConfig is built anew through its own copy constructor, so this instance gets
        /// a new list rather than sharing other's.
        /// </summary>
        public RelativePositionStaticConfig(RelativePositionStaticConfig other)
        {
            Name = other.Name;
            HeightOfInstrument = other.HeightOfInstrument;
            TotalStationDataSourceId = other.TotalStationDataSourceId;
            BacksightGuidancePointId = other.BacksightGuidancePointId;
            OccupationGuidancePointId = other.OccupationGuidancePointId;
            RemoteTargets = other.RemoteTargets.Select(i => new TargetConfig(i)).ToList();
        }

        /// <summary>
        /// The RemoteTargets element is written only when at least one target exists; FromXElement
        /// treats its absence as no targets to add.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var result = new XElement(name,
                new XElement("Name", Name),
                new XElement("TotalStationDataSource", TotalStationDataSourceId),
                HeightOfInstrument.ToXElement("HeightOfInstrument"),
                new XElement("BacksightGuidancePointId", BacksightGuidancePointId),
                new XElement("OccupationGuidancePointId", OccupationGuidancePointId)
            );

            if (RemoteTargets.Any())
            {
                var remoteTargetsElm = new XElement("RemoteTargets");
                foreach (var remoteTarget in RemoteTargets)
                    remoteTargetsElm.Add(remoteTarget.ToXElement("RemoteTarget"));
                result.Add(remoteTargetsElm);
            }

            return result;
        }

        public void FromXElement(XElement element)
        {
            // A missing Name element gives null, and a missing data source or height falls back to
            // an empty value, while missing guidance point ids keep the values already set.
            Name = (string)element.Element("Name");
            TotalStationDataSourceId = (Guid?)element.Element("TotalStationDataSource") ?? Guid.Empty;
            HeightOfInstrument = (Length?)element.Element("HeightOfInstrument") ?? Length.Empty;
            BacksightGuidancePointId = (Guid?)element.Element("BacksightGuidancePointId") ?? BacksightGuidancePointId;
            OccupationGuidancePointId = (Guid?)element.Element("OccupationGuidancePointId") ?? OccupationGuidancePointId;

            // Targets are appended to the existing list without clearing it first, and any
            // RemoteTarget element whose TargetConfig construction throws is skipped.
            var elm = element.Element("RemoteTargets");
            if (elm != null)
            {
                foreach (var e in elm.Elements("RemoteTarget"))
                {
                    try
                    {
                        RemoteTargets.Add(new TargetConfig(e));
                    }
                    catch
                    {

                    }
                }
            }
        }

        public string Name { get; set; }
        public Guid TotalStationDataSourceId { get; set; }
        public Length HeightOfInstrument { get; set; }
        public Guid BacksightGuidancePointId { get; set; }
        public Guid OccupationGuidancePointId { get; set; }
        public List<TargetConfig> RemoteTargets { get; set; }

        /// <summary>
        /// RemoteTargets must match in order as well as content, since SequenceEqual compares item
        /// by item.
        /// </summary>
        public bool Equals(RelativePositionStaticConfig other)
        {
            return Name == other.Name
                && HeightOfInstrument == other.HeightOfInstrument
                && BacksightGuidancePointId == other.BacksightGuidancePointId
                && OccupationGuidancePointId == other.OccupationGuidancePointId
                && TotalStationDataSourceId == other.TotalStationDataSourceId
                && RemoteTargets.SequenceEqual(other.RemoteTargets);

        }
    }
}
