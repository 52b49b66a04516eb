/*
 * Wraps four kinds of TRDI PD6 sentence (instrument-, ship- and earth-referenced velocity, and
 * earth-referenced range) in view models for a property-grid style display. Each class takes its
 * matching sentence in the constructor, casts the base DataSentence back to that type through a
 * private typedDataSentence accessor, and formats the fields on every read: velocities through
 * ToSpeedDisplayString, ranges through ToDistanceString. Update replaces the held sentence only
 * with one of the same type, so the cast keeps finding a match. The classes also turn their
 * boolean flags into short words.
 */
using System.ComponentModel;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.NavViewCore.Observations.ViewModels;

#region Instrument Referenced Velocity

/// <summary>
/// View model for velocities along the instrument's X, Y and Z axes plus a standard-deviation
/// figure, with validity and bottom tracking shown under Status.
/// </summary>
[DisplayName("Inst Ref Velocity")]
public class TrdiPD6InstrumentReferencedVelocityViewModel : DataSentenceViewModel
{
    public TrdiPD6InstrumentReferencedVelocityViewModel(TrdiPD6InstrumentReferencedVelocity model) : base(
        model)
    {
    }

    [Category("Data")]
    [DisplayName("X Axis Velocity")]
    [Description("X Axis Velocity")]
    public string XAxisVelocity => typedDataSentence.XAxisVelocity.ToSpeedDisplayString();

    [Category("Data")]
    [DisplayName("Y Axis Velocity")]
    [Description("Y Axis Velocity")]
    public string YAxisVelocity => typedDataSentence.YAxisVelocity.ToSpeedDisplayString();

    [Category("Data")]
    [DisplayName("Z Axis Velocity")]
    [Description("Z Axis Velocity")]
    public string ZAxisVelocity => typedDataSentence.ZAxisVelocity.ToSpeedDisplayString();

    /// <summary>
    /// The standard deviation goes through the same speed helper as the axis velocities, so it
    /// reads in the same format.
    /// </summary>
    [Category("Status")]
    [DisplayName("Sigma Velocity")]
    [Description("standard deviation")]
    public string SigmaVelocity => typedDataSentence.SigmaVelocity.ToSpeedDisplayString();

    [Category("Status")]
    [DisplayName("Validity")]
    [Description("Validity")]
    public string ValidityStatus
    {
        // A false VelocityDataStatus gives "Bad Velocity"; any other value gives "Velocity OK".
        get
        {
            if (typedDataSentence.VelocityDataStatus == false)
            {
                return "Bad Velocity";
            }

            return "Velocity OK";
        }
    }

    [Category("Status")]
    [DisplayName("Bottom Tracking")]
    [Description("Bottom Tracking")]
    public string IsBottomTracking
    {
        // False maps to "No", anything else to "Yes".
        get
        {
            if (typedDataSentence.IsBottomTracking == false)
            {
                return "No";
            }

            return "Yes";
        }
    }

    /// <summary>
    /// Yields null if DataSentence holds another type; the constructor passes in and Update only
    /// stores this type.
    /// </summary>
    private TrdiPD6InstrumentReferencedVelocity typedDataSentence =>
        DataSentence as TrdiPD6InstrumentReferencedVelocity;

    /// <summary>
    /// Sentences of other types are dropped without error, so a mismatched feed leaves the last
    /// value showing.
    /// </summary>
    public override void Update(DataSentence dataSentence)
    {
        if (dataSentence is TrdiPD6InstrumentReferencedVelocity model)
        {
            DataSentence = model;
        }
    }

    public override string Name => "Instrument Ref Velocity";
}

#endregion

#region Ship Referenced Velocity

/// <summary>
/// Ship-frame counterpart: transverse, longitudinal and normal velocities, with the same status
/// wording as the instrument-referenced model but no sigma value.
/// </summary>
[DisplayName("Ship Ref Velocity")]
public class TrdiPD6ShipReferencedVelocityViewModel : DataSentenceViewModel
{
    public TrdiPD6ShipReferencedVelocityViewModel(TrdiPD6ShipReferencedVelocity model) : base(model)
    {
    }

    [Category("Data")]
    [DisplayName("Transverse Velocity")]
    [Description("Transverse Velocity")]
    public string TransverseVelocity => typedDataSentence.TransverseVelocity.ToSpeedDisplayString();

    [Category("Data")]
    [DisplayName("Longitudinal Velocity")]
    [Description("Longitudinal Velocity")]
    public string LongitudinalVelocity => typedDataSentence.LongitudinalVelocity.ToSpeedDisplayString();

    [Category("Data")]
    [DisplayName("Normal Velocity")]
    [Description("Normal Velocity")]
    public string NormalVelocity => typedDataSentence.NormalVelocity.ToSpeedDisplayString();

    [Category("Status")]
    [DisplayName("Validity")]
    [Description("Validity")]
    public string ValidityStatus
    {
        // Same mapping as the other velocity models: false is "Bad Velocity", anything else
        // "Velocity OK".
        get
        {
            if (typedDataSentence.VelocityDataStatus == false)
            {
                return "Bad Velocity";
            }

            return "Velocity OK";
        }
    }

    [Category("Status")]
    [DisplayName("Bottom Tracking")]
    [Description("Bottom Tracking")]
    public string IsBottomTracking
    {
        get
        {
            if (typedDataSentence.IsBottomTracking == false)
            {
                return "No";
            }

            return "Yes";
        }
    }

    private TrdiPD6ShipReferencedVelocity typedDataSentence => DataSentence as TrdiPD6ShipReferencedVelocity;

    /// <summary>
    /// Ignores non-matching sentence types, so typedDataSentence keeps resolving to this type.
    /// </summary>
    public override void Update(DataSentence dataSentence)
    {
        if (dataSentence is TrdiPD6ShipReferencedVelocity model)
        {
            DataSentence = model;
        }
    }

    public override string Name => "Ship Ref Velocity";
}

#endregion

#region Earth Referenced Velocity

/// <summary>
/// Earth-frame counterpart reporting east, north and upward velocity.
/// </summary>
[DisplayName("Earth Ref Velocity")]
public class TrdiPD6EarthReferencedVelocityViewModel : DataSentenceViewModel
{
    public TrdiPD6EarthReferencedVelocityViewModel(TrdiPD6EarthReferencedVelocity model) : base(model)
    {
    }

    [Category("Data")]
    [DisplayName("East Velocity")]
    [Description("East Velocity")]
    public string EastVelocity => typedDataSentence.EastVelocity.ToSpeedDisplayString();

    [Category("Data")]
    [DisplayName("North Velocity")]
    [Description("North Velocity")]
    public string NorthVelocity => typedDataSentence.NorthVelocity.ToSpeedDisplayString();

    [Category("Data")]
    [DisplayName("Upward Velocity")]
    [Description("Upward Velocity")]
    public string UpwardVelocity => typedDataSentence.UpwardVelocity.ToSpeedDisplayString();

    [Category("Status")]
    [DisplayName("Validity")]
    [Description("Validity")]
    public string ValidityStatus
    {
        // Only the flag's wording is shown here; the velocity strings above are formatted whether
        // or not the flag is set.
        get
        {
            if (typedDataSentence.VelocityDataStatus == false)
            {
                return "Bad Velocity";
            }

            return "Velocity OK";
        }
    }

    [Category("Status")]
    [DisplayName("Bottom Tracking")]
    [Description("Bottom Tracking")]
    public string IsBottomTracking
    {
        get
        {
            if (typedDataSentence.IsBottomTracking == false)
            {
                return "No";
            }

            return "Yes";
        }
    }

    private TrdiPD6EarthReferencedVelocity
        typedDataSentence => DataSentence as TrdiPD6EarthReferencedVelocity;

    public override void Update(DataSentence dataSentence)
    {
        if (dataSentence is TrdiPD6EarthReferencedVelocity model)
        {
            DataSentence = model;
        }
    }

    public override string Name => "Earth Ref Velocity";
}

#endregion

#region Earth Referenced Range

/// <summary>
/// Reports the earth-referenced range sentence: east, north, up and total range as distance
/// strings, the bottom-tracking flag, and an age value.
/// </summary>
[DisplayName("Earth Ref Range")]
public class TrdiPD6EarthReferencedRangeViewModel : DataSentenceViewModel
{
    public TrdiPD6EarthReferencedRangeViewModel(TrdiPD6EarthReferencedRange model) : base(model)
    {
    }

    [Category("Status")]
    [DisplayName("Bottom Tracking")]
    [Description("Bottom Tracking")]
    public string IsBottomTracking
    {
        // The range model has no validity row; bottom tracking is its only Status entry.
        get
        {
            if (typedDataSentence.IsBottomTracking == false)
            {
                return "No";
            }

            return "Yes";
        }
    }

    /// <summary>
    /// Each range component uses ToDistanceString rather than the speed formatter of the velocity
    /// models.
    /// </summary>
    [Category("Data")]
    [DisplayName("East")]
    [Description("Range of detection to east")]
    public string East => typedDataSentence.East.ToDistanceString();

    [Category("Data")]
    [DisplayName("North")]
    [Description("Range of detection to north")]
    public string North => typedDataSentence.North.ToDistanceString();

    [Category("Data")]
    [DisplayName("Up")]
    [Description("Range of detection to up")]
    public string Up => typedDataSentence.Up.ToDistanceString();

    [Category("Data")]
    [DisplayName("Range")]
    [Description("Range of detection")]
    public string Range => typedDataSentence.Range.ToDistanceString();

    /// <summary>
    /// Age is built from the sentence's TimeSinceLastGoodVelocity value, formatted by ToAgeString
    /// with arguments 1 and true.
    /// </summary>
    [Category("Data")]
    [DisplayName("Age")]
    [Description("Time since last good range")]
    public string Age => typedDataSentence.TimeSinceLastGoodVelocity.ToAgeString(1, true);

    private TrdiPD6EarthReferencedRange
        typedDataSentence => DataSentence as TrdiPD6EarthReferencedRange;

    /// <summary>
    /// Only a TrdiPD6EarthReferencedRange replaces the held sentence; other types leave it
    /// unchanged.
    /// </summary>
    public override void Update(DataSentence dataSentence)
    {
        if (dataSentence is TrdiPD6EarthReferencedRange model)
        {
            DataSentence = model;
        }
    }

    public override string Name => "Earth Referenced Range";
}

#endregion
