/*
 * Presents a Nereus data sentence to a property display: each public string property reads one
 * field of the current sentence at call time and formats it, and the Category, DisplayName and
 * Browsable attributes group, label or hide the properties. The base class holds the sentence;
 * Update swaps in a newer one only when it is a NereusDataSentence.
 */
using System.ComponentModel;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.IO.Rov.Nereus.Models;

namespace ElleVo.IO.Rov.Nereus.ViewModels
{
    [DisplayName("Nereus")]
    class NereusSentenceViewModel : DataSentenceViewModel
    {

        #region Constructor
        public NereusSentenceViewModel(NereusDataSentence NereusDataSentence) :
            base(NereusDataSentence)

        {

        }
        #endregion Constructor


        #region DataSentenceViewModel

        /// <summary>
        /// Any other sentence type is ignored and the previous sentence is kept, so the getters
        /// below keep finding a NereusDataSentence.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is NereusDataSentence)
                DataSentence = (NereusDataSentence)dataSentence;
        }

        /// <summary>
        /// Hidden from the grid; returns the same fixed label that the class's DisplayName gives.
        /// </summary>
        [Browsable(false)]
        public override string Name
        {
            get
            {
                return "Nereus";
            }
        }
        #endregion //DataSentenceViewModel

        /// <summary>
        /// The as cast yields null if DataSentence holds another type, and the getters below would
        /// then throw NullReferenceException; they rely on the sentence being a NereusDataSentence,
        /// which the constructor and Update keep here.
        /// </summary>
        private NereusDataSentence NereusDataSentence
        {
            get
            {
                return DataSentence as NereusDataSentence;
            }
        }



        #region Umbilical

        /// <summary>
        /// The length, force and speed fields share the format string "#,##0.### U", passed
        /// unchanged to the value's own ToString.
        /// </summary>
        [Category("Umbilical")]
        [DisplayName("Umbilical Payout")]
        public string UmbilicalOut
        {
            // Read afresh on every call, so the shown value follows the latest Update; this class
            // raises no change notification itself.
            get
            {

                return NereusDataSentence.UmbilicalOut.ToString("#,##0.### U");

            }
        }

        [Category("Umbilical")]
        [DisplayName("Umbilical Tension")]
        public string UmbilicalTension
        {
            get
            {

                return NereusDataSentence.UmbilicalTension.ToString("#,##0.### U");

            }
        }

        #endregion Umbilical

        #region Plow

        [Category("Plow")]
        [DisplayName("Speed")]
        public string Speed
        {
            get
            {

                return NereusDataSentence.Speed.ToString("#,##0.### U");
            }
        }

        [Category("Plow")]
        [DisplayName("New Travel")]
        public string NewTravel
        {
            get
            {

                return NereusDataSentence.NewTravel.ToString("#,##0.### U");

            }
        }

        [Category("Plow")]
        [DisplayName("Total Travel")]
        public string TotalTravel
        {
            get
            {

                return NereusDataSentence.TotalTravel.ToString("#,##0.### U");

            }
        }
        [Category("Plow")]
        [DisplayName("Burial Depth")]
        public string BurialDepth
        {
            get
            {

                return NereusDataSentence.BurialDepth.ToString("#,##0.### U");

            }
        }
        /// <summary>
        /// Roll, Pitch and Heading use the separate format "d.dd°" rather than the one shared by
        /// the other fields.
        /// </summary>
        [Category("Plow")]
        [DisplayName("Roll")]
        public string Roll
        {
            get
            {

                return NereusDataSentence.Roll.ToString("d.dd°");

            }
        }
        [Category("Plow")]
        [DisplayName("Pitch")]
        public string Pitch
        {
            get
            {

                return NereusDataSentence.Pitch.ToString("d.dd°");

            }
        }
        [Category("Plow")]
        [DisplayName("Sub Depth")]
        public string SubDepth
        {
            get
            {

                return NereusDataSentence.SubDepth.ToString("#,##0.### U");

            }
        }
        [Category("Plow")]
        [DisplayName("Heading")]
        public string Heading
        {
            get
            {

                return NereusDataSentence.Heading.ToString("d.dd°");

            }
        }

        #endregion Plow

    }
}
