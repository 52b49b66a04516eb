/*
 * Exposes each field of the held HaloCamDataSentence as a read-only string property for a property
 * browser, with every property grouped under the "HaloCam" category. Update swaps in a newer
 * sentence. Every getter reads the current sentence through one typed cast, so each getter shows
 * values from the latest accepted sentence. String fields are passed through unchanged, and all
 * other fields are turned into text with ToString.
 */
using System.ComponentModel;
using ElleVo.IO.Zupt.HaloCam.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Zupt.HaloCam.ViewModels;

/// <summary>
/// Shows the fields of the last PZUPT sentence.
/// </summary>
[DisplayName("HaloCam")]
public class HaloCamViewModel : DataSentenceViewModel
{
    /// <summary>
    /// The initial sentence goes to the base class, which holds it as DataSentence until Update
    /// replaces it.
    /// </summary>
    public HaloCamViewModel(HaloCamDataSentence haloCam) :
        base(haloCam)
    {
    }

    /// <summary>
    /// Any other sentence type is ignored, so the view keeps the last PZUPT sentence.
    /// </summary>
    public override void Update(DataSentence dataSentence)
    {
        // The pattern test both filters by type and gives the typed value to store.
        if (dataSentence is HaloCamDataSentence haloCam)
        {
            DataSentence = haloCam;
        }
    }

    /// <summary>
    /// Browsable(false) keeps Name out of the listed properties; it only names the view.
    /// </summary>
    [Browsable(false)]
    public override string Name { get { return "HaloCam"; } }

    /// <summary>
    /// Typed view of the base class's DataSentence; each property below reads through it, so all
    /// rows come from the same sentence.
    /// </summary>
    private HaloCamDataSentence HaloCamDataSentence
    {
        get { return DataSentence as HaloCamDataSentence; }
    }

    /// <summary>
    /// The shared Category value puts every field under one "HaloCam" heading.
    /// </summary>
    [Category("HaloCam")]
    [DisplayName("Device Id")]
    public string DeviceId
    {
        // DeviceId is already a string and is returned as is, with no ToString call.
        get { return HaloCamDataSentence.DeviceId; }
    }

    [Category("HaloCam")]
    [DisplayName("Device Status")]
    public string DeviceStatus
    {
        // DeviceStatus is returned as is, so its text is shown exactly as stored in the sentence.
        get { return HaloCamDataSentence.DeviceStatus; }
    }

    [Category("HaloCam")]
    [DisplayName("Depth")]
    public string Depth
    {
        // Numeric fields from here on are formatted by ToString with no unit or fixed precision.
        get { return HaloCamDataSentence.Depth.ToString(); }
    }

    [Category("HaloCam")]
    [DisplayName("Height")]
    public string Height
    {
        get { return HaloCamDataSentence.Height.ToString(); }
    }

    [Category("HaloCam")]
    [DisplayName("Stick Up Height")]
    public string StickUpHeight
    {
        get { return HaloCamDataSentence.StickUpHeight.ToString(); }
    }

    [Category("HaloCam")]
    [DisplayName("Pitch")]
    public string Pitch
    {
        get { return HaloCamDataSentence.Pitch.ToString(); }
    }

    /// <summary>
    /// PitchQc is shown next to Pitch; its value is formatted on its own, with no link to Pitch.
    /// </summary>
    [Category("HaloCam")]
    [DisplayName("Pitch Qc")]
    public string PitchQc
    {
        get { return HaloCamDataSentence.PitchQc.ToString(); }
    }

    [Category("HaloCam")]
    [DisplayName("Roll")]
    public string Roll
    {
        get { return HaloCamDataSentence.Roll.ToString(); }
    }

    [Category("HaloCam")]
    [DisplayName("Roll Qc")]
    public string RollQc
    {
        get { return HaloCamDataSentence.RollQc.ToString(); }
    }

    [Category("HaloCam")]
    [DisplayName("Tilt Amplitude")]
    public string TiltAmplitude
    {
        get { return HaloCamDataSentence.TiltAmplitude.ToString(); }
    }

    [Category("HaloCam")]
    [DisplayName("Tilt Direction")]
    public string TiltDirection
    {
        get { return HaloCamDataSentence.TiltDirection.ToString(); }
    }

    /// <summary>
    /// The count is shown as plain text through ToString.
    /// </summary>
    [Category("HaloCam")]
    [DisplayName("Total Of Targets Seen")]
    public string TotalOfTargetsSeen
    {
        get { return HaloCamDataSentence.TotalOfTargetsSeen.ToString(); }
    }

    [Category("HaloCam")]
    [DisplayName("Conductor Id")]
    public string ConductorId
    {
        // ConductorId is a string field and is passed through unchanged, like DeviceId and
        // DeviceStatus.
        get { return HaloCamDataSentence.ConductorId; }
    }

    /// <summary>
    /// The six "Cam Rel" rows, from X to Yaw, each format one sentence field independently.
    /// </summary>
    [Category("HaloCam")]
    [DisplayName("Cam Rel X")]
    public string CamRelX
    {
        get { return HaloCamDataSentence.CamRelX.ToString(); }
    }

    [Category("HaloCam")]
    [DisplayName("Cam Rel Y")]
    public string CamRelY
    {
        get { return HaloCamDataSentence.CamRelY.ToString(); }
    }

    [Category("HaloCam")]
    [DisplayName("Cam Rel Z")]
    public string CamRelZ
    {
        get { return HaloCamDataSentence.CamRelZ.ToString(); }
    }

    [Category("HaloCam")]
    [DisplayName("Cam Rel Roll")]
    public string CamRelRoll
    {
        get { return HaloCamDataSentence.CamRelRoll.ToString(); }
    }

    [Category("HaloCam")]
    [DisplayName("Cam Rel Pitch")]
    public string CamRelPitch
    {
        get { return HaloCamDataSentence.CamRelPitch.ToString(); }
    }

    [Category("HaloCam")]
    [DisplayName("Cam Rel Yaw")]
    public string CamRelYaw
    {
        get { return HaloCamDataSentence.CamRelYaw.ToString(); }
    }
}
