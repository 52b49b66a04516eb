/*
 * Shows one navigation quality sentence as text: its time, the two semi-axes of the position
 * error, and depth and heading accuracy. Update replaces the stored sentence only when it is a
 * NavigationQuality and raises no change notifications itself. Apart from the fixed time pattern,
 * values use their default ToString.
 */
using ElleVo.IO.Lodestar.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System.ComponentModel;

namespace ElleVo.IO.Lodestar.ViewModels
{
    class NavigationQualityViewModel : DataSentenceViewModel
    {
        public NavigationQualityViewModel(NavigationQuality dataSentence) : base(dataSentence)
        {
        }

        public override void Update(DataSentence dataSentence)
        {
            var newObject = dataSentence as NavigationQuality;
            // A wrong sentence type or a null argument leaves the current sentence unchanged.
            if (newObject == null)
                return;

            DataSentence = newObject;
        }

        [Browsable(false)]
        public override string Name
        {
            get
            {
                return "Navigation Data";
            }
        }

        private NavigationQuality NavigationQuality
        {
            // Only NavigationQuality is stored by the constructor and Update, so this cast
            // succeeds for sentences set through this class.
            get { return DataSentence as NavigationQuality; }
        }
        
        [Category("Navigation Quality")]
        [DisplayName("Time (LodeStar)")]
        public string UtcTimeOfDay
        {
            get
            {
                // Reads SonSystemTime, the same source the other views label Time (LodeStar), with
                // the same hundredths pattern.
                return NavigationQuality.SonSystemTime.ToString(@"hh\:mm\:ss\.ff");
            }
        }

        [Category("Navigation Quality")]
        [DisplayName("Position Semi Major")]
        public string PosMajor
        {
            get
            {
                // PosMajor and PosMinor are shown unformatted, each with its own default text.
                return NavigationQuality.PosMajor.ToString();
            }
        }

        [Category("Navigation Quality")]
        [DisplayName("Position Semi Minor")]
        public string PosMinor
        {
            get
            {
                return NavigationQuality.PosMinor.ToString();
            }
        }
        
        [Category("Navigation Quality")]
        [DisplayName("Depth Accuracy")]
        public string DepthAccuracy
        {
            get
            {
                // The accuracy rows show the StdDepth and StdHeading fields directly, with no
                // scaling here.
                return NavigationQuality.StdDepth.ToString();
            }
        }

        [Category("Navigation Quality")]
        [DisplayName("Heading Accuracy")]
        public string HeadingAccuracy
        {
            get
            {
                return NavigationQuality.StdHeading.ToString();
            }
        }
        
    }
}
