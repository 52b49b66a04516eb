/*
 * Holds the settings for one USBL calibration processing run: names, flags for which corrections
 * to calculate, lever arms and angular offsets, the USBL, heading, pitch/roll and elevation data
 * sources, and lists of stations, reference systems and beacon references. An instance is built
 * empty, read from XML through FromXElement, or filled from another config through UpdateFrom.
 * UpdateFrom copies the scalar settings first and then merges each child list by Id. Equality is
 * value-based over almost all of these settings, so two separate objects holding the same settings
 * compare equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;
using ElleVo.Common.Units;

namespace ElleVo.UsblCal.Models
{
    public class UsblCalProcessingConfig : IEquatable<UsblCalProcessingConfig>
    {
        /// <summary>
        /// Starts with empty strings and lists, zero-valued lever arms and Guid.Empty sources, so
        /// the strings, lists and lever arms are never null on a new instance. Both timestamps take
        /// the current UTC time from TimeController.
        /// </summary>
        public UsblCalProcessingConfig()
        {
            Name = string.Empty;
            Description = string.Empty;
            StationDataConfigList = new List<StationDataConfig>();
            BeaconReferences = new List<BeaconReferenceConfig>();
            ReferenceSystems = new List<ReferenceSystemConfig>();
            ElevationSourceLeverArm = new Engineering3D();
            UsblSystemOffsets = new Engineering3D();
            UsblLeverArm = new Engineering3D();
            UsblSystemDataSourceId = Guid.Empty;
            HeadingSystemDataSourceId = Guid.Empty;
            PitchRollSystemDataSourceId = Guid.Empty;
            ElevationSystemDataSourceId = Guid.Empty;

            UsblSystemDataSourceName = string.Empty;
            HeadingSystemDataSourceName = string.Empty;
            PitchRollSystemDataSourceName = string.Empty;
            ElevationSystemDataSourceName = string.Empty;
            CreatedTime = TimeController.UtcNow;
            ModifiedTime = TimeController.UtcNow;
        }

        /// <summary>
        /// Chains to the default constructor first, so any value the XML does not supply keeps its
        /// default; for example, an element with no CalculateScale child leaves CalculateScale
        /// false.
        /// </summary>
        public UsblCalProcessingConfig(XElement element) : this()
        {
            FromXElement(element);
        }

        /// <summary>
        /// After this() the lists are empty, so the merge in UpdateFrom adds every station,
        /// reference system and beacon of other. Those child objects are the same instances held by
        /// other, while the lever arms are new copies.
        /// </summary>
        public UsblCalProcessingConfig(UsblCalProcessingConfig other) : this()
        {
            UpdateFrom(other);
        }

        /// <summary>
        /// Copies the scalar settings, names, data source ids and offsets, but not the three lists
        /// or SelectedBeaconId. Lever arms are rebuilt through the Engineering3D copy constructor,
        /// so later edits to one config's lever arms do not touch the other's; the three Angle
        /// offsets are assigned as they are.
        /// </summary>
        public void UpdatePropertiesFrom(UsblCalProcessingConfig other)
        {
            Name = other.Name;
            Description = other.Description;
            ApplyPitchRoll = other.ApplyPitchRoll;
            IsDeleted = other.IsDeleted;
            IsFinalized = other.IsFinalized;
            CalculateHeading = other.CalculateHeading;
            CalculatePitchRoll = other.CalculatePitchRoll;
            CalculateScale = other.CalculateScale;
            UsblLeverArm = new Engineering3D(other.UsblLeverArm);
            UsblSystemOffsets = new Engineering3D(other.UsblSystemOffsets);
            UsblSystemDataSourceId = other.UsblSystemDataSourceId;
            ElevationSystemDataSourceId = other.ElevationSystemDataSourceId;
            HeadingSystemDataSourceId = other.HeadingSystemDataSourceId;
            PitchRollSystemDataSourceId = other.PitchRollSystemDataSourceId;
            UsblSystemDataSourceName = other.UsblSystemDataSourceName;
            ElevationSystemDataSourceName = other.ElevationSystemDataSourceName;
            HeadingSystemDataSourceName = other.HeadingSystemDataSourceName;
            PitchRollSystemDataSourceName = other.PitchRollSystemDataSourceName;
            // Elevation source offset
            ElevationSourceLeverArm = new Engineering3D(other.ElevationSourceLeverArm);
            HeadingCMinusO = other.HeadingCMinusO;
            PitchCMinusO = other.PitchCMinusO;
            RollCMinusO = other.RollCMinusO;
            ModifiedTime = other.ModifiedTime;
            CreatedTime = other.CreatedTime;
        }

        public void UpdateReferenceSystems(UsblCalProcessingConfig other)
        {
            // Merges ReferenceSystems toward other by matching Id. An item found only in other is
            // added as that same object, an item found only here is removed, and a matched item is
            // updated in place, so existing references to it stay valid. ToArray collects the
            // pairs up front, so the adds and removes below do not change the list while it is
            // being enumerated.
            foreach (var (A, B) in
                     ReferenceSystems.FullOuterJoin(
                         other.ReferenceSystems, (s, t) => s.Id == t.Id).ToArray())
            {
                if (A == null) { ReferenceSystems.Add(B); }
                else if (B == null) { ReferenceSystems.Remove(A); }
                else { A.UpdateFrom(B); }
            }
        }

        public void UpdateStations(UsblCalProcessingConfig other)
        {
            // Uses the same Id-based merge as for reference systems, applied to stations. For
            // example, ids {1,2} here and {2,3} in other leave {2,3}, with station 2 updated from
            // other's copy.
            foreach (var (A, B) in
                     StationDataConfigList.FullOuterJoin(
                         other.StationDataConfigList, (s, t) => s.Id == t.Id).ToArray())
            {
                if (A == null) { StationDataConfigList.Add(B); }
                else if (B == null) { StationDataConfigList.Remove(A); }
                else { A.UpdateFrom(B); }
            }
        }
        /// <summary>
        /// Does the same merge as the list overload below, taking the list from other.
        /// </summary>
        public void UpdateBeacons(UsblCalProcessingConfig other)
        {
            foreach (var (A, B) in
                     BeaconReferences.FullOuterJoin(
                         other.BeaconReferences, (s, t) => s.Id == t.Id).ToArray())
            {
                if (A == null) { BeaconReferences.Add(B); }
                else if (B == null) { BeaconReferences.Remove(A); }
                else { A.UpdateFrom(B); }
            }
        }
        /// <summary>
        /// Merges the given list into BeaconReferences by Id; beacons added from beaconRefs are the
        /// caller's objects, not copies.
        /// </summary>
        public void UpdateBeacons(List<BeaconReferenceConfig> beaconRefs)
        {
            foreach (var (A, B) in
                     BeaconReferences.FullOuterJoin(
                         beaconRefs, (s, t) => s.Id == t.Id).ToArray())
            {
                if (A == null) { BeaconReferences.Add(B); }
                else if (B == null) { BeaconReferences.Remove(A); }
                else { A.UpdateFrom(B); }
            }
        }

        /// <summary>
        /// Copies the scalar properties first and then merges each list. SelectedBeaconId is copied
        /// here because UpdatePropertiesFrom does not copy it.
        /// </summary>
        public void UpdateFrom(UsblCalProcessingConfig other)
        {
            UpdatePropertiesFrom(other);
            UpdateReferenceSystems(other);
            UpdateStations(other);
            UpdateBeacons(other);
            SelectedBeaconId = other.SelectedBeaconId;
        }

        public void FromXElement(XElement element)
        {
            // A missing Name element yields "<No Name>" and a missing Description yields an empty
            // string.
            Name = element.GetElementValue<string>("Name", "<No Name>");
            Description = element.GetElementValue<string>("Description", string.Empty);
            ApplyPitchRoll = element.GetAttributeValue<bool>("ApplyPitchRoll", false);
            IsFinalized = element.GetAttributeValue<bool>("IsFinalized");
            // A missing LeverArms element leaves the current lever arms and angle offsets
            // unchanged, because ReadLeverArmsElement returns at once on null.
            ReadLeverArmsElement(element.Element("LeverArms"));
            // Each list is cleared before reading, so calling FromXElement on a populated instance
            // replaces its children instead of appending to them. Unlike UpdateFrom, every child
            // built here is a new object.
            BeaconReferences.Clear();
            foreach (var bref in element.Elements("BeaconReference"))
            {
                BeaconReferences.Add(new BeaconReferenceConfig(0, bref));
            }

            StationDataConfigList.Clear();
            foreach (var sref in element.Elements("StationData"))
            {
                StationDataConfigList.Add(new StationDataConfig(sref));
            }

            ReferenceSystems.Clear();
            foreach (var sref in element.Elements("ReferenceSystem"))
            {
                ReferenceSystems.Add(new ReferenceSystemConfig(sref));
            }

            // data source id's
            ElevationSystemDataSourceId = (Guid)element.Attribute("ElevationSystemDataSourceId");
            // The four id attributes, starting with ElevationSystemDataSourceId above, must be
            // present, since the explicit Guid conversion of a missing attribute throws. The four
            // names fall back to empty strings.
            UsblSystemDataSourceId = (Guid)element.Attribute("UsblSystemDataSourceId");
            PitchRollSystemDataSourceId = (Guid)element.Attribute("PitchRollSystemDataSourceId");
            HeadingSystemDataSourceId = (Guid)element.Attribute("HeadingSystemDataSourceId");
            ElevationSystemDataSourceName = element.GetAttributeValue<string>("ElevationSystemDataSourceName", string.Empty);
            PitchRollSystemDataSourceName = element.GetAttributeValue<string>("PitchRollSystemDataSourceName", string.Empty);
            HeadingSystemDataSourceName = element.GetAttributeValue<string>("HeadingSystemDataSourceName", string.Empty);
            UsblSystemDataSourceName = element.GetAttributeValue<string>("UsblSystemDataSourceName", string.Empty);
            
            // Each Calculate flag is read as a nullable child element; when the element is absent,
            // the property keeps its current value, for example false on an instance made by the
            // XElement constructor. IsDeleted, SelectedBeaconId and the timestamps are not read
            // from the XML at all.
            CalculateScale = (bool?)element.Element("CalculateScale") ?? CalculateScale;
            CalculateHeading = (bool?)element.Element("CalculateHeading") ?? CalculateHeading;
            CalculatePitchRoll = (bool?)element.Element("CalculatePitchRoll") ?? CalculatePitchRoll;
        }

        /// <summary>
        /// Writes the six offsets under the same child names that ReadLeverArmsElement looks for,
        /// so writing and reading them round-trips.
        /// </summary>
        public XElement GetLeverArmsElement()
        {
            XElement lvArms = new XElement("LeverArms");
            lvArms.Add(UsblSystemOffsets.ToXElement("UsblSystemOffsets"));
            lvArms.Add(UsblLeverArm.ToXElement("UsblLeverArm"));
            lvArms.Add(ElevationSourceLeverArm.ToXElement("ElevationSourceLeverArm"));
            lvArms.Add(HeadingCMinusO.ToXElement("HeadingCMinusO"));
            lvArms.Add(PitchCMinusO.ToXElement("PitchCMinusO"));
            lvArms.Add(RollCMinusO.ToXElement("RollCMinusO"));
            return lvArms;
        }
        /// <summary>
        /// Inside a present LeverArms element, each missing child resets its value to a new
        /// Engineering3D or Angle.Empty instead of keeping the old value.
        /// </summary>
        public void ReadLeverArmsElement(XElement element)
        {
            if (element == null)
                return;
            var elevationLevArmElement = element.Element("ElevationSourceLeverArm");
            ElevationSourceLeverArm = (elevationLevArmElement != null) ? new Engineering3D(elevationLevArmElement) : new Engineering3D();
            var usblOffsetsElement = element.Element("UsblSystemOffsets");
            UsblSystemOffsets = usblOffsetsElement != null ? new Engineering3D(usblOffsetsElement) : new Engineering3D();
            var usblLevArmElement = element.Element("UsblLeverArm");
            UsblLeverArm = usblLevArmElement != null ? new Engineering3D(usblLevArmElement) : new Engineering3D();
            var headCmO = element.Element("HeadingCMinusO");
            HeadingCMinusO = headCmO != null ? new Angle(headCmO) : Angle.Empty;
            var pitchCmO = element.Element("PitchCMinusO");
            PitchCMinusO = pitchCmO != null ? new Angle(pitchCmO) : Angle.Empty;
            var rollCmO = element.Element("RollCMinusO");
            RollCMinusO = rollCmO != null ? new Angle(rollCmO) : Angle.Empty;
        }

        public string Description { get; set; }
        public string Name { get; set; }
        public bool IsFinalized { get; set; }
        /// <summary>
        /// Children are kept in list order; the merges match them by Id, while Equals compares them
        /// position by position.
        /// </summary>
        public List<StationDataConfig> StationDataConfigList { get; set; }
        public List<ReferenceSystemConfig> ReferenceSystems { get; set; }
        public List<BeaconReferenceConfig> BeaconReferences { get; set; }
        public bool ApplyPitchRoll { get; set; }
        public int SelectedBeaconId { get; set; }
        
        /// <summary>
        /// These flags are read from child elements in FromXElement, unlike ApplyPitchRoll and
        /// IsFinalized, which are read from attributes.
        /// </summary>
        public bool CalculateScale { get; set; }
        public bool CalculateHeading { get; set; }
        public bool CalculatePitchRoll { get;  set; }
        
        public Engineering3D ElevationSourceLeverArm { get; set; }
        public Engineering3D UsblLeverArm { get; set; }
        public Engineering3D UsblSystemOffsets { get; set; }
        public Angle HeadingCMinusO { get; set; }
       
        public Angle PitchCMinusO { get; set; }
        public Angle RollCMinusO { get; set; }

        /// <summary>
        /// Each source is held as both an id and a name; the ids stay Guid.Empty until set.
        /// </summary>
        public Guid UsblSystemDataSourceId { get; set; }
        public Guid ElevationSystemDataSourceId { get; set; }
        public Guid HeadingSystemDataSourceId { get; set; }
        public Guid PitchRollSystemDataSourceId { get; set; }
        public string UsblSystemDataSourceName { get; set; }
        public string ElevationSystemDataSourceName { get; set; }
        public string HeadingSystemDataSourceName { get; set; }
        public string PitchRollSystemDataSourceName { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime CreatedTime { get; set; }
        public DateTime ModifiedTime { get; set; }

        /// <summary>
        /// Compares every setting, and compares each child list in order with SequenceEqual using
        /// the children's own equality, so the same stations in a different order compare unequal.
        /// CreatedTime and ModifiedTime are left out, so configs that differ only in timestamps are
        /// equal.
        /// </summary>
        public bool Equals(UsblCalProcessingConfig other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return (Name == other.Name
                    && Description == other.Description
                    && IsFinalized == other.IsFinalized
                    && StationDataConfigList.SequenceEqual(other.StationDataConfigList)
                    && ReferenceSystems.SequenceEqual(other.ReferenceSystems)
                    && BeaconReferences.SequenceEqual(other.BeaconReferences)
                    && ApplyPitchRoll == other.ApplyPitchRoll
                    && SelectedBeaconId == other.SelectedBeaconId
                    && CalculateScale == other.CalculateScale
                    && CalculateHeading == other.CalculateHeading
                    && CalculatePitchRoll == other.CalculatePitchRoll
                    && ElevationSourceLeverArm.Equals(other.ElevationSourceLeverArm)
                    && UsblLeverArm.Equals(other.UsblLeverArm)
                    && UsblSystemOffsets.Equals(other.UsblSystemOffsets)
                    && HeadingCMinusO.Equals(other.HeadingCMinusO)
                    && PitchCMinusO.Equals(other.PitchCMinusO)
                    && RollCMinusO.Equals(other.RollCMinusO)
                    && UsblSystemDataSourceId.Equals(other.UsblSystemDataSourceId)
                    && ElevationSystemDataSourceId.Equals(other.ElevationSystemDataSourceId)
                    && HeadingSystemDataSourceId.Equals(other.HeadingSystemDataSourceId)
                    && PitchRollSystemDataSourceId.Equals(other.PitchRollSystemDataSourceId)
                    && UsblSystemDataSourceName == other.UsblSystemDataSourceName
                    && ElevationSystemDataSourceName == other.ElevationSystemDataSourceName
                    && HeadingSystemDataSourceName == other.HeadingSystemDataSourceName
                    && PitchRollSystemDataSourceName == other.PitchRollSystemDataSourceName
                    && IsDeleted == other.IsDeleted
                    );
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Requires the exact same runtime type, so through this overload an instance of a
            // derived class never equals a base-class instance.
            if (obj.GetType() != GetType())
                return false;
            return Equals((UsblCalProcessingConfig)obj);
        }
    }
}
