/*
 * Wraps a CDE data sentence in a view model whose string properties a property grid can show,
 * grouped by the ComponentModel category, display name and description attributes. The constructor
 * hands the sentence to the base class, Update swaps in each newer CDE sentence, and every getter
 * reads the current sentence through the typed CdeDataSentence accessor and formats one field as
 * text.
 */
using System.ComponentModel;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.IO.Belravex.Cde.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Belravex.Cde.ViewModels
{
    [DisplayName("CDE")]
    internal class CdeViewModel : DataSentenceViewModel
    {
        #region Constructors

        public CdeViewModel(CdeDataSentence cdeDataSentence) : base(cdeDataSentence)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sentences of any other type are ignored, so the view keeps showing the last CDE values.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is CdeDataSentence cdeDataSentence)
            {
                DataSentence = cdeDataSentence;
            }
        }

        #endregion
        #region Properties

        [Browsable(false)]
        public override string Name
        {
            get { return "Belravex CDE"; }
        }

        /// <summary>
        /// Returns null if DataSentence is not a CDE sentence; the constructor and Update only ever
        /// store one.
        /// </summary>
        private CdeDataSentence CdeDataSentence
        {
            get { return DataSentence as CdeDataSentence; }
        }

        [Category("Time Count")]
        [DisplayName("Engine Time")]
        [Description("Engine time stamp in 10 millisecond units seconds")]
        public string EngineTime
        {
            // Returns total milliseconds divided by 10 as text, so 1500 ms gives "150"; a zero
            // time stamp is returned unchanged as "0".
            get
            {
                if(CdeDataSentence.PlcTimeStamp.TotalMilliseconds.Equals(0.0))
                {
                    return CdeDataSentence.PlcTimeStamp.TotalMilliseconds.ToString();
                }
                return (CdeDataSentence.PlcTimeStamp.TotalMilliseconds/10).ToString();
            }
        }

        [Category("Cable Engine 1")]
        [Description("Engine 1 cable count in cm")]
        [DisplayName("Counter1")]
        public string Count1
        {
            get
            {
                // The counter is converted to centimetres and the int cast truncates toward zero,
                // so 12.7 cm shows as "12".
                var count = CdeDataSentence.Counter1.ToUnitType(LengthUnit.Centimetre);
                return ((int)count.Value).ToString();
            }
        }

        [Category("Cable Engine 1")]
        [DisplayName("Tension1")]
        [Description("Engine 1 tension in .1 kN")]
        public string Tension1
        {
            get
            {
                // A nonzero tension is scaled by 10 and truncated, so 2.35 becomes "23"; a zero
                // tension is cast as it is.
                if (!CdeDataSentence.Tension1.Equals(0))
                {
                    return ((int)(CdeDataSentence.Tension1.Value * 10)).ToString();
                }
                return ((int)CdeDataSentence.Tension1.Value).ToString();
            }
        }

        [Category("Cable Engine 1")]
        [DisplayName("Engine 1 Control Flag")]
        [Description("Engine 1 control flag")]
        public string EngineControlFlag1
        {
            get
            {
                // The mode is shown using its own ToString text.
                return CdeDataSentence.EngineMode1.ToString();
            }
        }

        [Category("Cable Engine 2")]
        [Description("Engine 2 cable count in cm")]
        [DisplayName("Counter2")]
        public string Count2
        {
            get
            {
                // Converted and truncated the same way as Counter1.
                var count = CdeDataSentence.Counter2.ToUnitType(LengthUnit.Centimetre);
                return ((int)count.Value).ToString();
            }
        }

        [Category("Cable Engine 2")]
        [DisplayName("Tension2")]
        [Description("Engine 1 tension in .1 kN")]
        public string Tension2
        {
            get
            {
                // Scaled the same way as Tension1, so 1.04 becomes "10".
                if (!CdeDataSentence.Tension2.Equals(0))
                {
                    return ((int)(CdeDataSentence.Tension2.Value * 10)).ToString();
                }
                return ((int)CdeDataSentence.Tension2.Value).ToString();
            }
        }

        [Category("Cable Engine 2")]
        [DisplayName("Engine 2 Control Flag")]
        [Description("Engine 1 control flag")]
        public string EngineControlFlag2
        {
            get
            {
                return CdeDataSentence.EngineMode2.ToString();
            }
        }

        #endregion
    }
}
