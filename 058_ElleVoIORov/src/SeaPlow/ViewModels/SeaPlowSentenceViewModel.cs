/*
 * Presents one SeaPlow data sentence as read-only string properties for views that read
 * System.ComponentModel attributes. The alias DataFormat names the sentence type. Update swaps in
 * a newer sentence of that type, and each property then reads the current sentence through a
 * private cast and formats one reading. Category, DisplayName and Browsable control how the values
 * are grouped, labelled or hidden.
 */
using DataFormat = ElleVo.IO.Rov.SeaPlow.Models.SeaPlowDataSentence;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.Common.Units;
using System.ComponentModel;

namespace ElleVo.IO.Rov.SeaPlow.ViewModels
{
    [DisplayName("SeaPlow")]
    class SeaPlowSentenceViewModel : DataSentenceViewModel
    {
        public SeaPlowSentenceViewModel(DataFormat SeaPlowDataSentence) : base(SeaPlowDataSentence, null) { }

        /// <summary>
        /// Replaces the shown sentence only when the incoming one is a SeaPlow sentence. Anything
        /// else, including null, is ignored, and the previous values stay visible.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            var newSeaPlowDataSentence = dataSentence as DataFormat;
            if (newSeaPlowDataSentence != null)
            {
                DataSentence = newSeaPlowDataSentence;
            }
        }

        /// <summary>
        /// The cast is redone on every read, so the properties always reflect the sentence stored
        /// last. If DataSentence held another type, the cast would give null and each property
        /// below would throw NullReferenceException.
        /// </summary>
        private DataFormat SeaPlowDataSentence => DataSentence as DataFormat;

        /// <summary>
        /// Browsable(false) keeps this fixed label out of property listings while it still
        /// overrides the base name.
        /// </summary>
        [Browsable(false)]
        public override string Name => "SeaPlow";

        [Category("Plow"), DisplayName("Port Pull")]
        public string PortPull => SeaPlowDataSentence.PortPull.ToString("#,##0.###U");

        [Category("Plow"), DisplayName("Stbd Pull")]
        public string StbdPull => SeaPlowDataSentence.StbdPull.ToString("#,##0.###U");

        [Category("Plow"), DisplayName("As-Laid Tension")]
        public string AsLaidTension => SeaPlowDataSentence.AsLaidTension.ToString("#,##0.###U");

        [Category("Plow"), DisplayName("Depressor Height")]
        public string DepressorHeight => SeaPlowDataSentence.DepressorHeight.ToString("#,##0.###U");

        [Category("Plow"), DisplayName("Trench Depth")]
        public string TrenchDepth => SeaPlowDataSentence.TrenchDepth.ToString("#,##0.###U");

        [Category("Plow"), DisplayName("Pitch")]
        public string Pitch => SeaPlowDataSentence.Pitch.ToString("d.dd\u00B0");

        [Category("Plow"), DisplayName("Roll")]
        public string Roll => SeaPlowDataSentence.Roll.ToString("d.dd\u00B0");

        [Category("Plow"), DisplayName("Sub Depth")]
        public string SubDepth => SeaPlowDataSentence.SubDepth.ToString("#,##0.###U");

        [Category("Plow"), DisplayName("FwdPort Skid Height")]
        public string FwdPortSkidHeight => SeaPlowDataSentence.FwdPortSkidHeight.ToString("#,##0.###U");

        [Category("Plow"), DisplayName("FwdStbd Skid Height")]
        public string FwdStbdSkidHeight => SeaPlowDataSentence.FwdStbdSkidHeight.ToString("#,##0.###U");

        [Category("Plow"), DisplayName("AftPort Skid Height")]
        public string AftPortSkidHeight => SeaPlowDataSentence.AftPortSkidHeight.ToString("#,##0.###U");

        [Category("Plow"), DisplayName("AftStbd Skid Height")]
        public string AftStbdSkidHeight => SeaPlowDataSentence.AftStbdSkidHeight.ToString("#,##0.###U");

        [Category("Plow"), DisplayName("Heading")]
        public string Heading => SeaPlowDataSentence.Heading.ToString("d.dd\u00B0");

        [Category("Plow"), DisplayName("Altitude")]
        public string Altitude => SeaPlowDataSentence.Altitude.ToString("#,##0.###U");

        [Category("Plow"), DisplayName("Speed")]
        public string Speed => SeaPlowDataSentence.Speed.ToString("#,##0.###U");

        [Category("Plow"), DisplayName("Distance Travelled")]
        public string DistanceTravelled => SeaPlowDataSentence.DistanceTravelled.ToString("#,##0.###U");

        [Category("Plow"), DisplayName("Ship Tow Tension")]
        public string ShipTowTen => SeaPlowDataSentence.ShipTowTen.ToString("#,##0.###U");

        [Category("Plow"), DisplayName("Ship Tow Payout")]
        public string ShipTowOut => SeaPlowDataSentence.ShipTowOut.ToString("#,##0.###U");

        [Category("Plow"), DisplayName("Burial Depth")]
        public string BurialDepth => SeaPlowDataSentence.BurialDepth.ToString("#,##0.###U");

        /// <summary>
        /// Telemetry text is passed through as stored, without formatting.
        /// </summary>
        [Category("Plow"), DisplayName("Telemetry")]
        public string TeleToPlow => SeaPlowDataSentence.TeleToPlow;

        [Category("Plow"), DisplayName("Tow Cable Angle")]
        public string TowCableAngle => SeaPlowDataSentence.TowCableAngle.ToString("d.dd\u00B0");

        [Category("Plow"), DisplayName("Plow Steer Angle")]
        public string PlowSteerAngle => SeaPlowDataSentence.PlowSteerAngle.ToString("d.dd\u00B0");

        /// <summary>
        /// The comment text is likewise passed through without formatting.
        /// </summary>
        [Category("Plow"), DisplayName("Comment")]
        public string Plowcomment => SeaPlowDataSentence.Plowcomment;
    }
}
