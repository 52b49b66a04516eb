/*
 * Holds the settings of a seabed elevation calculation and round-trips them through XML.
 * SeabedElevationConfig owns a MountingData (three offsets and three rotations) and an observation
 * provider config for distance readings. Its copy constructor builds new nested objects. Its
 * FromXElement updates the existing instance in place, keeping current values for most elements
 * that are absent. Equality compares every stored member, including the nested ones.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.SeabedElevation.Models;

internal class MountingData : IEquatable<MountingData>
{
    public MountingData()
    {
        XOffset = YOffset = ZOffset = Length.EmptyDistance;
        XRotation = YRotation = ZRotation = Angle.Empty;
    }

    /// <summary>
    /// Copies all six values from the given instance.
    /// </summary>
    public MountingData(MountingData other)
    {
        XOffset = other.XOffset;
        YOffset = other.YOffset;
        ZOffset = other.ZOffset;
        XRotation = other.XRotation;
        YRotation = other.YRotation;
        ZRotation = other.ZRotation;
    }

    public Length XOffset { get; set; }

    public Length YOffset { get; set; }

    public Length ZOffset { get; set; }

    public Angle XRotation { get; set; }

    public Angle YRotation { get; set; }

    public Angle ZRotation { get; set; }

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

    public void FromXElement(XElement? element)
    {
        if (element is null)
            return;

        // Each cast yields null when the element is absent, and the ?? then keeps the current
        // value, so a partial element updates only the values it contains.
        XOffset = (Length?)element.Element("XOffset") ?? XOffset;
        YOffset = (Length?)element.Element("YOffset") ?? YOffset;
        ZOffset = (Length?)element.Element("ZOffset") ?? ZOffset;
        XRotation = (Angle?)element.Element("XRotation") ?? XRotation;
        YRotation = (Angle?)element.Element("YRotation") ?? YRotation;
        ZRotation = (Angle?)element.Element("ZRotation") ?? ZRotation;
    }

    public bool Equals(MountingData? other)
    {
        if (other == null) return false;

        return XOffset == other.XOffset && YOffset == other.YOffset && ZOffset == other.ZOffset &&
               XRotation == other.XRotation && YRotation == other.YRotation && ZRotation == other.ZRotation;
    }

    /// <summary>
    /// The mounting is valid only when all three offsets and all three rotations report valid.
    /// </summary>
    public bool IsValid()
    {
        return this.XOffset.IsValid && this.YOffset.IsValid && this.ZOffset.IsValid
               && this.XRotation.IsValid && this.YRotation.IsValid && this.ZRotation.IsValid;
    }
}

internal class SeabedElevationConfig : IEquatable<SeabedElevationConfig>
{
    public SeabedElevationConfig()
    {
        Name = "Seabed elevation";
        SensorPositionDataSourceId = Guid.Empty;
        AltitudeCMinusO = Length.Empty;
        // The lambda gives the provider config a conversion from an XML element to a nullable
        // Length.
        ObservationSetupConfig =
            new ObservationDataProviderExConfig<DistanceObservation, Length>(element => (Length?)element);
        ObservationSetupConfig.CMinusO = Length.Empty;
        ObservationSetupConfig.ConstantValue = Length.Empty;
        // A scale factor of 1.0 leaves readings unscaled.
        ObservationSetupConfig.ScaleFactor = 1.0;

        MountingData = new MountingData();
        CorrectAltitudeForAttitude = true;
    }

    /// <summary>
    /// The mounting data and observation config are built anew rather than shared, so changing the
    /// copy's nested objects leaves the source untouched.
    /// </summary>
    public SeabedElevationConfig(SeabedElevationConfig other)
    {
        Name = other.Name;
        SensorPositionDataSourceId = other.SensorPositionDataSourceId;
        ObservationSetupConfig = new ObservationDataProviderExConfig<DistanceObservation, Length>(other.ObservationSetupConfig);
        AltitudeCMinusO = other.AltitudeCMinusO;
        MountingData = new MountingData(other.MountingData);
        CorrectAltitudeForAttitude = other.CorrectAltitudeForAttitude;
    }

    public string Name { get; set; }

    public Guid SensorPositionDataSourceId { get; set; }

    public Length AltitudeCMinusO { get; set; }

    public MountingData MountingData { get; set; }

    public ObservationDataProviderExConfig<DistanceObservation, Length> ObservationSetupConfig { get; set; }

    public bool CorrectAltitudeForAttitude { get; set; }

    public bool Equals(SeabedElevationConfig? other)
    {
        if (other == null) return false;

        // Equal only when every member matches, with the nested mounting data and observation
        // config compared through their own Equals.
        return Name == other.Name && SensorPositionDataSourceId == other.SensorPositionDataSourceId 
                                  && ObservationSetupConfig.Equals(other.ObservationSetupConfig) 
                                  && AltitudeCMinusO.Equals(other.AltitudeCMinusO) && MountingData.Equals(other.MountingData) 
                                  && CorrectAltitudeForAttitude == other.CorrectAltitudeForAttitude;
    }

    public XElement ToXElement(XName name)
    {
        // These child element names are the ones FromXElement reads back, with the observation
        // config stored under "ObservationSetup".
        return new XElement(name,
            new XElement("Name", Name),
            new XElement("SensorPositionDataSourceId", SensorPositionDataSourceId),
            ObservationSetupConfig.ToXElement("ObservationSetup"),
            AltitudeCMinusO.ToXElement("AltitudeCMinusO"),
            MountingData.ToXElement("MountingData"),
            new XElement("CorrectAltitudeForAttitude", CorrectAltitudeForAttitude)
        );
    }

    /// <summary>
    /// A null element returns without changing anything.
    /// </summary>
    public void FromXElement(XElement? element)
    {
        if (element is null)
            return;

        Name = (string)element.Element("Name");
        SensorPositionDataSourceId = (Guid?)element.Element("SensorPositionDataSourceId") ?? SensorPositionDataSourceId;
        AltitudeCMinusO = (Length?)element.Element("AltitudeCMinusO") ?? AltitudeCMinusO;
        // Updates the existing mounting object in place; when the MountingData element is absent,
        // that call returns and leaves the values as they are.
        MountingData.FromXElement(element.Element("MountingData"));
        CorrectAltitudeForAttitude = (bool?)element.Element("CorrectAltitudeForAttitude") ?? CorrectAltitudeForAttitude;

        // When there is no ObservationSetup element, only the source id and source type of the
        // observation config are set. The id comes from an AltitudeDataSourceId element, or
        // Guid.Empty if that is missing too, and the source type is set to Observation.
        if (element.Element("ObservationSetup") != null)
        {
            ObservationSetupConfig.FromXElement(element.Element("ObservationSetup"));
        }
        else
        {
            var altitudeDataSourceId = (Guid?)element.Element("AltitudeDataSourceId") ?? Guid.Empty;
            ObservationSetupConfig.DataSourceId = altitudeDataSourceId;
            ObservationSetupConfig.SourceType = ObservationDataProviderSourceType.Observation;
        }
    }
}
