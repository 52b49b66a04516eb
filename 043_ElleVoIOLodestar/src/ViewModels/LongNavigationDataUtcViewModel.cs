/*
 * Shows one long navigation data sentence in a property grid as read-only strings, grouped into
 * navigation data, attitude, linear and angular velocity, acceleration and quality categories. The
 * constructor and Update keep the sentence in the base DataSentence. Every display property reads
 * it again through a typed cast on each access, so once Update swaps the sentence, every property
 * returns the new values on its next read. Update ignores sentences of any other type and keeps
 * the last matching one.
 */
using ElleVo.IO.Lodestar.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System.ComponentModel;

namespace ElleVo.IO.Lodestar.ViewModels
{
    internal class LongNavigationDataUtcViewModel : DataSentenceViewModel
    {
        public LongNavigationDataUtcViewModel(LongNavigationDataUtc dataSentence) :
            base(dataSentence) { }

        public override void Update(DataSentence dataSentence)
        {
            // A sentence of another type, or null, fails the pattern match and is dropped, so the
            // previously shown data stays in place.
            if (dataSentence is LongNavigationDataUtc data)
                DataSentence = data;
        }

        /// <summary>
        /// Browsable(false) keeps this title out of the grid's property list, so only the data
        /// categories appear.
        /// </summary>
        [Browsable(false)]
        public override string Name { get { return "Long Navigation Data"; } }

        /// <summary>
        /// The constructor and Update only store LongNavigationDataUtc, so this cast normally
        /// yields the sentence; if it were null, each property below would throw when dereferencing
        /// it.
        /// </summary>
        private LongNavigationDataUtc LongNavigationDataUtc => DataSentence as LongNavigationDataUtc;
        /// <summary>
        /// The backslashes escape the colons and the dot, giving two-digit hours, minutes, seconds
        /// and hundredths; 9.4567 seconds shows as 09.45 because ff truncates rather than rounds.
        /// </summary>
        [Category("Long Navigation Data")]
        [DisplayName("Time (LodeStar)")]
        public string SonSystemTime => LongNavigationDataUtc.TimeTag.ToString(@"hh\:mm\:ss\.ff");

        /// <summary>
        /// The property named Mode shows the Status field, labelled Status.
        /// </summary>
        [Category("Navigation Data")]
        [DisplayName("Status")]
        public string Mode => LongNavigationDataUtc.Status.ToString();

        /// <summary>
        /// This and the values below use plain ToString with no explicit format, precision or
        /// units.
        /// </summary>
        [Category("Navigation Data")]
        [DisplayName("Latitude")]
        public string Latitude => LongNavigationDataUtc.Lat.ToString();

        [Category("Navigation Data")]
        [DisplayName("Longitude")]
        public string Longitude => LongNavigationDataUtc.Lon.ToString();

        [Category("Navigation Data")]
        [DisplayName("Depth")]
        public string Depth => LongNavigationDataUtc.Depth.ToString();

        [Category("Navigation Data")]
        [DisplayName("Altitude")]
        public string Altitude => LongNavigationDataUtc.Altitude.ToString();

        [Category("Attitude")]
        [DisplayName("Roll")]
        public string Roll => LongNavigationDataUtc.Roll.ToString();

        [Category("Attitude")]
        [DisplayName("Pitch")]
        public string Pitch => LongNavigationDataUtc.Pitch.ToString();

        [Category("Attitude")]
        [DisplayName("Heading")]
        public string Heading => LongNavigationDataUtc.Heading.ToString();

        [Category("Linear Velocity")]
        [DisplayName("Vn (North)")]
        public string Vn => LongNavigationDataUtc.Vn.ToString();

        [Category("Linear Velocity")]
        [DisplayName("Ve (East)")]
        public string Ve => LongNavigationDataUtc.Ve.ToString();

        [Category("Linear Velocity")]
        [DisplayName("VDwn (Down)")]
        public string VDwn => LongNavigationDataUtc.VDwn.ToString();

        [Category("Angular Velocity")]
        [DisplayName("WFwd (Forward)")]
        public string WFwd => LongNavigationDataUtc.WFwd.ToString();

        [Category("Angular Velocity")]
        [DisplayName("WStbd (Starboard)")]
        public string WStbd => LongNavigationDataUtc.WStbd.ToString();

        [Category("Angular Velocity")]
        [DisplayName("WDwn (Down)")]
        public string WDwn => LongNavigationDataUtc.WDwn.ToString();

        [Category("Linear Acceleration")]
        [DisplayName("AFwd (Forward)")]
        public string AFwd => LongNavigationDataUtc.AFwd.ToString();

        [Category("Linear Acceleration")]
        [DisplayName("AStbd (Starboard)")]
        public string AStbd => LongNavigationDataUtc.AStbd.ToString();

        [Category("Linear Acceleration")]
        [DisplayName("ADwn (Down)")]
        public string ADwn => LongNavigationDataUtc.ADwn.ToString();

        [Category("Navigation Quality")]
        [DisplayName("Position Semi Major")]
        public string PosMajor => LongNavigationDataUtc.PosMajor.ToString();

        [Category("Navigation Quality")]
        [DisplayName("Position Semi Minor")]
        public string PosMinor => LongNavigationDataUtc.PosMinor.ToString();

        /// <summary>
        /// StdDepth and StdHeading appear under the accuracy labels exactly as stored, with no
        /// conversion.
        /// </summary>
        [Category("Navigation Quality")]
        [DisplayName("Depth Accuracy")]
        public string DepthAccuracy => LongNavigationDataUtc.StdDepth.ToString();

        [Category("Navigation Quality")]
        [DisplayName("Heading Accuracy")]
        public string HeadingAccuracy => LongNavigationDataUtc.StdHeading.ToString();
    }
}
