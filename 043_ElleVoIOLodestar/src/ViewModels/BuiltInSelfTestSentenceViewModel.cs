/*
 * Presents one built-in self test sentence as read-only text properties for a property grid, all
 * under one category. Update swaps in a new sentence only when it is a BuiltInSelfTest and
 * otherwise leaves the current one in place. Every getter reads through the private typed
 * accessor, so each read reflects whichever sentence is stored at that moment. Update itself
 * raises no change notifications here, unlike the LBL observation view model.
 */
using ElleVo.IO.Lodestar.Models;
using System.ComponentModel;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Lodestar.ViewModels
{
    class BuiltInSelfTestSentenceViewModel : DataSentenceViewModel
    {
        public BuiltInSelfTestSentenceViewModel(BuiltInSelfTest dataSentence) : base(dataSentence)
        {
        }

        public override void Update(DataSentence dataSentence)
        {
            // The as-cast gives null both for another sentence type and for a null argument, so
            // such updates are dropped and the previous sentence stays shown.
            var newObject = dataSentence as BuiltInSelfTest;
            if (newObject == null)
                return;

            DataSentence = newObject;
        }

        [Browsable(false)]
        public override string Name
        {
            get
            {
                return "BIST";
            }
        }


        /// <summary>
        /// The constructor and Update only ever store a BuiltInSelfTest, so this cast succeeds for
        /// sentences set through this class.
        /// </summary>
        private BuiltInSelfTest BuiltInSelfTest
        {
            get { return DataSentence as BuiltInSelfTest; }
        }


        [Category("Built In Self Test")]
        [DisplayName("Time (LodeStar)")]
        public string SonSystemTime
        {
            get
            {
                // Escaped separators give hours, minutes, seconds and hundredths; ff truncates
                // rather than rounds, so 3.456 seconds shows as 03.45.
                return BuiltInSelfTest.SonSystemTime.ToString(@"hh\:mm\:ss\.ff");
            }
        }

        [Category("Built In Self Test")]
        [DisplayName("IMU")]
        public string ImuFlags
        {
            get
            {
                // Each flag field is shown with its own default ToString, with no splitting into
                // individual bits here.
                return BuiltInSelfTest.imuFlags.ToString();
            }
        }

        [Category("Built In Self Test")]
        [DisplayName("Comms")]
        public string CommsFlags
        {
            get
            {
                return BuiltInSelfTest.commsFlags.ToString();
            }
        }

        [Category("Built In Self Test")]
        [DisplayName("CCA")]
        public string CcaFlags
        {
            get
            {
                return BuiltInSelfTest.ccaFlags.ToString();
            }
        }

        [Category("Built In Self Test")]
        [DisplayName("AHRS")]
        public string AhrsFlags
        {
            get
            {
                return BuiltInSelfTest.ahrsFlags.ToString();
            }
        }

        [Category("Built In Self Test")]
        [DisplayName("AINS")]
        public string AinsFlags
        {
            get
            {
                return BuiltInSelfTest.ainsFlags.ToString();
            }
        }
    }
}
