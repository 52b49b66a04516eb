/*
 * Exposes a plow data sentence's readings as formatted, read-only string properties, grouped by
 * category for a property-grid style display. The constructor and Update store the sentence in the
 * base class. Each property reads it through a typed cast on every access, so the displayed values
 * follow whichever sentence was stored last.
 */
using System.ComponentModel;
using ElleVo.Common.Helpers;
using ElleVo.IO.Rov.Arado.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Rov.Arado.ViewModels
{
    [DisplayName("Arado")]
    class AradoSentenceViewModel : DataSentenceViewModel
    {
        public AradoSentenceViewModel(AradoDataSentence aradoDataSentence)
            : base(aradoDataSentence)
        {
        }

        /// <summary>
        /// Sentences of any other type are ignored, which leaves the previous Arado data in place
        /// rather than clearing it.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is AradoDataSentence aradoDataSentence)
            {
                DataSentence = aradoDataSentence;
            }
        }

        /// <summary>
        /// Hidden from property browsers because Name labels the view model itself rather than
        /// giving a reading.
        /// </summary>
        [Browsable(false)]
        public override string Name => "Arado";

        /// <summary>
        /// The as cast yields null for any other sentence type, and every property below would then
        /// throw. The constructor and Update only ever store Arado sentences, which keeps this cast
        /// from being null.
        /// </summary>
        AradoDataSentence AradoDataSentence => DataSentence as AradoDataSentence;

        [Category("Tow Cable")]
        [DisplayName(@"Count")]
        public string TowCableCount => AradoDataSentence.TowCableCount.ToString("#,##0.### U");
        [Category("Tow Cable")]
        [DisplayName(@"Tension")]
        [Description("Tension at plow")]
        public string TowTensionAtPlow => AradoDataSentence.TowTensionAtPlow.ToString("#,##0.### U");

        [Category("Plow")]
        [DisplayName(@"Speed")]
        public string PlowSpeed => AradoDataSentence.PlowSpeed.ToString("#,##0.### U");
        [Category("Plow")]
        [DisplayName(@"Travel (High)")]
        public string PlowTravelHigh => AradoDataSentence.PlowTravelHigh.ToString("#,##0.### U");
        [Category("Plow")]
        [DisplayName(@"Travel (Low)")]
        public string PlowTravelLow => AradoDataSentence.PlowTravelLow.ToString("#,##0.### U");
        /// <summary>
        /// The total adds the high and low parts before formatting, so it is recomputed on each
        /// read rather than stored.
        /// </summary>
        [Category("Plow")]
        [DisplayName(@"Travel (Total)")]
        public string PlowTravel => (AradoDataSentence.PlowTravelHigh + AradoDataSentence.PlowTravelLow).ToString("#,##0.### U");
        [Category("Plow")]
        [DisplayName(@"Depth")]
        public string PlowDepth => AradoDataSentence.PlowDepth.ToString("#,##0.### U");
        [Category("Plow")]
        [DisplayName(@"Heading")]
        public string PlowHeading => AradoDataSentence.PlowHeading.ToString("d.dd°");
        [Category("Plow")]
        [DisplayName(@"Pitch")]
        public string PlowPitch => AradoDataSentence.PlowPitch.ToString("d.dd°");
        [Category("Plow")]
        [DisplayName(@"Roll")]
        public string PlowRoll => AradoDataSentence.PlowRoll.ToString("d.dd°");

        [Category("Cable")]
        [DisplayName(@"Burial depth")]
        public string BurialDepth => AradoDataSentence.BurialDepth.ToString("#,##0.### U");
        [Category("Cable")]
        [DisplayName(@"As-laid tension")]
        public string AsLaidTension => AradoDataSentence.AsLaidTension.ToString("#,##0.### U");

        [Category("Umbilical")]
        [DisplayName(@"Cable count")]
        public string UmbilicalCableCount => AradoDataSentence.UmbilicalCableCount.ToString("#,##0.### U");
        [Category("Umbilical")]
        [DisplayName(@"Tension")]
        public string UmbilicalCableTension => AradoDataSentence.UmbilicalTension.ToString("#,##0.### U");
    }
}
