/*
 * Shows one CMR2 data sentence in a property grid as read-only strings, grouped by the Category
 * and DisplayName attributes. The base class holds the sentence, and Update swaps in a newer one.
 * Every getter formats from whichever sentence is current when it is read, so nothing is cached
 * between updates.
 */
using System.ComponentModel;
using ElleVo.IO.Rov.CMR2.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Rov.CMR2.ViewModels
{
    [DisplayName("CMR2")]
    internal class CMR2SentenceViewModel : DataSentenceViewModel
    {
        public CMR2SentenceViewModel(CMR2DataSentence CMR2DataSentence)
            : base(CMR2DataSentence)
        {
        }

        /// <summary>
        /// Accepts only a CMR2DataSentence. Any other DataSentence, or null, is ignored, and the
        /// previous sentence stays shown.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            CMR2DataSentence updatedSentence = dataSentence as CMR2DataSentence;
            if (updatedSentence != null)
            {
                DataSentence = updatedSentence;
            }
        }

        /// <summary>
        /// Browsable(false) keeps Name out of the property grid while still returning the fixed
        /// label.
        /// </summary>
        [Browsable(false)]
        public override string Name => "CMR2";

        /// <summary>
        /// The cast runs again on every read. The constructor and Update only hand CMR2DataSentence
        /// instances to the base, so a null here comes from a null constructor argument, and every
        /// getter below would then throw NullReferenceException.
        /// </summary>
        private CMR2DataSentence CMR2DataSentence => DataSentence as CMR2DataSentence;

        [Category("ROV"), DisplayName("Roll")]
        public string VehicleRoll => CMR2DataSentence.VehicleRoll.ToString("d.dd°");

        [Category("ROV"), DisplayName("Pitch")]
        public string VehiclePitch => CMR2DataSentence.VehiclePitch.ToString("d.dd°");

        [Category("ROV"), DisplayName("Heading")]
        public string VehicleHeading => CMR2DataSentence.VehicleHeading.ToString("d.dd°");

        /// <summary>
        /// Length values use a format with a thousands separator, up to two decimals and a trailing
        /// U. The value's own ToString interprets that format.
        /// </summary>
        [Category("ROV"), DisplayName("Depth")]
        public string VehicleDepth => CMR2DataSentence.VehicleDepth.ToString("#,##0.## U");

        [Category("ROV"), DisplayName("Burial Depth")]
        public string VehicleBurialDepth => CMR2DataSentence.VehicleBurialDepth.ToString("#,##0.## U");

        [Category("Jet"), DisplayName("Jet Port Burial Depth")]
        public string JetPortBurialDepth => CMR2DataSentence.JetPortBurialDepth.ToString("#,##0.## U");

        [Category("Cable Tracker"), DisplayName("Burial Depth")]
        public string CableTrackerDoB => CMR2DataSentence.CableTrackerDoB.ToString("#,##0.## U");

        [Category("Cable Tracker"), DisplayName("Horizontal Offset")]
        public string CableTrackerHorizOffset => CMR2DataSentence.CableTrackerHorizOffset.ToString("#,##0.## U");

        [Category("Cable Tracker"), DisplayName("Vertical Offset")]
        public string CableTrackerVertOffset => CMR2DataSentence.CableTrackerVertOffset.ToString("#,##0.## U");

        [Category("Cable Tracker"), DisplayName("Altitude")]
        public string CableTrackerAltitude => CMR2DataSentence.CableTrackerAltitude.ToString("#,##0.## U");

        /// <summary>
        /// For a standard numeric value, "0.00" always gives two decimals, so 0.5 reads as 0.50.
        /// </summary>
        [Category("Cable Tracker"), DisplayName("Signal 1")]
        public string CableTrackerSignal1 => CMR2DataSentence.CableTrackerSignal1.ToString("0.00");

        [Category("Cable Tracker"), DisplayName("Signal 2")]
        public string CableTrackerSignal2 => CMR2DataSentence.CableTrackerSignal2.ToString("0.00");

        [Category("Cable Tracker"), DisplayName("Signal 3")]
        public string CableTrackerSignal3 => CMR2DataSentence.CableTrackerSignal3.ToString("0.00");

        [Category("Cable Tracker"), DisplayName("Signal 4")]
        public string CableTrackerSignal4 => CMR2DataSentence.CableTrackerSignal4.ToString("0.00");

        [Category("Cable Tracker"), DisplayName("Error Code")]
        public string CableTrackerErrorCode => CMR2DataSentence.CableTrackerErrorCode.ToString("0.00");
    }
}
