/*
 * Exposes one decoded IXSEA OCTANS record to a property grid, with each public property reading a
 * single field from one of several sub-sentences held by an OctansDataSentence. The
 * System.ComponentModel attributes group the properties by sub-sentence in Category, label them
 * with DisplayName and hide Name from the grid. Update swaps in a newer record, so each getter
 * reads the current record at the moment it is called. When a sub-sentence is missing, its
 * properties return the unit type's Invalid value or a placeholder string instead of failing.
 */
using System.ComponentModel;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.IO.IxseaOctans.DataSentences;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.IxseaOctans.ViewModels
{
    [DisplayName("IXSEA OCTANS")]
    internal class OctansDataSentenceViewModel : DataSentenceViewModel
    {
        /// <summary>
        /// The given record becomes the initial DataSentence; later records arrive through Update.
        /// </summary>
        public OctansDataSentenceViewModel(OctansDataSentence octansDataSentence)
            :base(octansDataSentence, null)
        {
        }

        /// <summary>
        /// Replaces the shown record only when the incoming sentence is an OctansDataSentence, so
        /// the getters below keep finding the type they cast to.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            // A sentence of any other type, or null, leaves the current record in place rather
            // than clearing it.
            var imuDataSentence = dataSentence as OctansDataSentence;
            if (imuDataSentence != null)
            {
                DataSentence = imuDataSentence;
            }
        }

        /// <summary>
        /// Hidden from the grid; the returned label is fixed and does not depend on which
        /// sub-sentences the current record holds.
        /// </summary>
        [Browsable(false)]
        public override string Name
        {
            get { return "OCTANS PHCMP"; }
        }

        /// <summary>
        /// Every getter below dereferences this without a null check, so DataSentence must hold an
        /// OctansDataSentence whenever a property is read.
        /// </summary>
        private OctansDataSentence OctansDataSentence { get { return DataSentence as OctansDataSentence; } }

        /// <summary>
        /// Heading and its sigma both come from the HehdtDataSentence part; with no such part each
        /// returns Angle.Invalid.
        /// </summary>
        [Category("OCTANS $HDHET")]
        [DisplayName("Heading")]
        [Description("Heading")]
        public Angle Heading { get { return OctansDataSentence.HehdtDataSentence == null ? Angle.Invalid : OctansDataSentence.HehdtDataSentence.Heading; } }

        [Category("OCTANS $HDHET")]
        [DisplayName("Sigma Heading")]
        [Description("SigmaHeading")]
        public Angle SigmaHeading { get { return OctansDataSentence.HehdtDataSentence == null ? Angle.Invalid : OctansDataSentence.HehdtDataSentence.SigmaHeading; } }

        /// <summary>
        /// Pitch, roll and their sigmas share the PhtroDataSentence part, so these four properties
        /// become valid or invalid together.
        /// </summary>
        [Category("OCTANS $PHTRO")]
        [DisplayName("Pitch")]
        [Description("Pitch")]
        public Angle Pitch { get { return OctansDataSentence.PhtroDataSentence == null ? Angle.Invalid : OctansDataSentence.PhtroDataSentence.Pitch; } }

        [Category("OCTANS $PHTRO")]
        [DisplayName("Roll")]
        [Description("Roll")]
        public Angle Roll { get { return OctansDataSentence.PhtroDataSentence == null ? Angle.Invalid : OctansDataSentence.PhtroDataSentence.Roll; } }

        [Category("OCTANS $PHTRO")]
        [DisplayName("Sigma Pitch")]
        [Description("SigmaPitch")]
        public Angle SigmaPitch { get { return OctansDataSentence.PhtroDataSentence == null ? Angle.Invalid : OctansDataSentence.PhtroDataSentence.SigmaPitch; } }

        [Category("OCTANS $PHTRO")]
        [DisplayName("Sigma Roll")]
        [Description("SigmaRoll")]
        public Angle SigmaRoll { get { return OctansDataSentence.PhtroDataSentence == null ? Angle.Invalid : OctansDataSentence.PhtroDataSentence.SigmaRoll; } }

        /// <summary>
        /// The linear values and their sigmas, including the three further down, all read the
        /// PhlinDataSentence part and fall back to Length.Invalid.
        /// </summary>
        [Category("OCTANS $PHLIN")]
        [DisplayName("Surge")]
        [Description("Surge")]
        public Length Surge { get { return OctansDataSentence.PhlinDataSentence == null ? Length.Invalid : OctansDataSentence.PhlinDataSentence.Surge; } }

        [Category("OCTANS $PHLIN")]
        [DisplayName("Sway")]
        [Description("Sway")]
        public Length Sway { get { return OctansDataSentence.PhlinDataSentence == null ? Length.Invalid : OctansDataSentence.PhlinDataSentence.Sway; } }

        [Category("OCTANS $PHLIN")]
        [DisplayName("Heave")]
        [Description("Heave")]
        public Length Heave { get { return OctansDataSentence.PhlinDataSentence == null ? Length.Invalid : OctansDataSentence.PhlinDataSentence.Heave; } }

        /// <summary>
        /// The null-conditional read gives a null result when PhrotDataSentence is absent, and ??
        /// then substitutes AngularVelocity.Invalid, the same outcome as the explicit null checks
        /// used elsewhere.
        /// </summary>
        [Category("OCTANS $PHROT")]
        [DisplayName("Roll Rate")]
        [Description("Roll Rate")]
        public AngularVelocity RollSpeed { get { return OctansDataSentence.PhrotDataSentence?.RollSpeed ?? AngularVelocity.Invalid; } }

        [Category("OCTANS $PHROT")]
        [DisplayName("Pitch Rate")]
        [Description("Pitch Rate")]
        public AngularVelocity PitchSpeed { get { return OctansDataSentence.PhrotDataSentence?.PitchSpeed ?? AngularVelocity.Invalid; } }

        [Category("OCTANS $PHROT")]
        [DisplayName("Heading Rate")]
        [Description("Heading Rate")]
        public AngularVelocity HeadingSpeed { get { return OctansDataSentence.PhrotDataSentence?.HeadingSpeed ?? AngularVelocity.Invalid; } }

        [Category("OCTANS $PHLIN")]
        [DisplayName("Sigma Surge")]
        [Description("SigmaSurge")]
        public Length SigmaSurge { get { return OctansDataSentence.PhlinDataSentence == null ? Length.Invalid : OctansDataSentence.PhlinDataSentence.SigmaSurge; } }

        [Category("OCTANS $PHLIN")]
        [DisplayName("Sigma Sway")]
        [Description("SigmaSway")]
        public Length SigmaSway { get { return OctansDataSentence.PhlinDataSentence == null ? Length.Invalid : OctansDataSentence.PhlinDataSentence.SigmaSway; } }

        [Category("OCTANS $PHLIN")]
        [DisplayName("Sigma Heave")]
        [Description("SigmaHeave")]
        public Length SigmaHeave { get { return OctansDataSentence.PhlinDataSentence == null ? Length.Invalid : OctansDataSentence.PhlinDataSentence.SigmaHeave; } }

        /// <summary>
        /// Only the sigma speeds are read from the PhspdDataSentence part; a missing part yields
        /// Speed.Invalid for each.
        /// </summary>
        [Category("OCTANS $PHSPD")]
        [DisplayName("Sigma Surge Speed")]
        [Description("Surge speed")]
        public Speed SigmaSurgeSpeed { get { return OctansDataSentence.PhspdDataSentence == null ? Speed.Invalid : OctansDataSentence.PhspdDataSentence.SigmaSurgeSpeed; } }

        [Category("OCTANS $PHSPD")]
        [DisplayName("Sigma Sway Speed")]
        [Description("Sway speed")]
        public Speed SigmaSwaySpeed { get { return OctansDataSentence.PhspdDataSentence == null ? Speed.Invalid : OctansDataSentence.PhspdDataSentence.SigmaSwaySpeed; } }

        [Category("OCTANS $PHSPD")]
        [DisplayName("Sigma Heave Speed")]
        [Description("Heave speed")]
        public Speed SigmaHeaveSpeed { get { return OctansDataSentence.PhspdDataSentence == null ? Speed.Invalid : OctansDataSentence.PhspdDataSentence.SigmaHeaveSpeed; } }

        /// <summary>
        /// Latitude and Speed here are values held in the PhcmpDataSentence part, not computed by
        /// this class.
        /// </summary>
        [Category("OCTANS $PHCMP")]
        [DisplayName("Latitude")]
        [Description("Input latitude")]
        public Latitude Latitude { get { return OctansDataSentence.PhcmpDataSentence == null ? Latitude.Invalid : OctansDataSentence.PhcmpDataSentence.Latitude; } }

        [Category("OCTANS $PHCMP")]
        [DisplayName("Speed")]
        [Description("Input speed")]
        public Speed Speed { get { return OctansDataSentence.PhcmpDataSentence == null ? Speed.Invalid : OctansDataSentence.PhcmpDataSentence.Speed; } }

        /// <summary>
        /// Each status has three outcomes: "NA" when no PhinfDataSentence is present, otherwise
        /// "Valid" or "Invalid" from that part's flag for this axis.
        /// </summary>
        [Category("OCTANS $PHINF")]
        [DisplayName("Heading Status")]
        [Description("Heading status")]
        public string HeadingStatus { get { return OctansDataSentence.PhinfDataSentence == null ? "NA" : (OctansDataSentence.PhinfDataSentence.IsHeadingValid ? "Valid" : "Invalid"); } }

        [Category("OCTANS $PHINF")]
        [DisplayName("Pitch Status")]
        [Description("Pitch status")]
        public string PitchStatus { get { return OctansDataSentence.PhinfDataSentence == null ? "NA" : (OctansDataSentence.PhinfDataSentence.IsPitchValid ? "Valid" : "Invalid"); } }

        [Category("OCTANS $PHINF")]
        [DisplayName("Roll Status")]
        [Description("Roll status")]
        public string RollStatus { get { return OctansDataSentence.PhinfDataSentence == null ? "NA" : (OctansDataSentence.PhinfDataSentence.IsRollValid ? "Valid" : "Invalid"); } }

        [Category("OCTANS $PHINF")]
        [DisplayName("Heave Status")]
        [Description("Heave status")]
        public string HeaveStatus { get { return OctansDataSentence.PhinfDataSentence == null ? "NA" : (OctansDataSentence.PhinfDataSentence.IsHeaveValid ? "Valid" : "Invalid"); } }

        /// <summary>
        /// Time and date both come from the MessageUtc of the ZdaDataSentence part and are
        /// formatted by the user-string helpers. When the part is missing, the placeholder is
        /// "N/A", which differs from the "NA" used by the status properties.
        /// </summary>
        [Category("OCTANS $PHZDA")]
        [DisplayName("UTC Time of Day")]
        public string UtcTimeOfDay { get { return OctansDataSentence.ZdaDataSentence == null ? "N/A" : OctansDataSentence.ZdaDataSentence.MessageUtc.TimeOfDay.ToTimeUserString(); } }

        /// <summary>
        /// The date is taken from the same MessageUtc as the time of day above, so both always
        /// describe one instant.
        /// </summary>
        [Category("OCTANS $PHZDA")]
        [DisplayName("UTC Date")]
        public string UtcDate { get { return OctansDataSentence.ZdaDataSentence == null ? "N/A" : OctansDataSentence.ZdaDataSentence.MessageUtc.Date.ToDateUserString(); } }
    }
}
