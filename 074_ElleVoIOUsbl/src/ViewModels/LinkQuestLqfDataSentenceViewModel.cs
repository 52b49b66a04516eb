/*
 * Shows a LinkQuest LQF USBL sentence as read-only strings under the Data category of a
 * property-grid style view. Getters read through a private accessor that casts the base
 * DataSentence to LinkQuestLqfDataSentence and convert each value to text at read time. Update
 * replaces the sentence only with another LQF sentence.
 */
using System.ComponentModel;
using ElleVo.Common.Time;
using ElleVo.IO.Usbl.DataSentences;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Usbl.ViewModels
{
    [DisplayName("LQF")]
    internal class LinkQuestLqfDataSentenceViewModel : DataSentenceViewModel
    {
        public LinkQuestLqfDataSentenceViewModel(LinkQuestLqfDataSentence lqfDataSentence)
            : base(lqfDataSentence)
        {
        }

        /// <summary>
        /// Sentences of any other type are ignored, leaving the previous one on display; nothing is
        /// cached, so an accepted sentence shows on the next property read.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is LinkQuestLqfDataSentence)
            {
                if (dataSentence is LinkQuestLqfDataSentence lqfDataSentence)
                {
                    DataSentence = lqfDataSentence;
                }
            }
        }

        [Browsable(false)]
        public override string Name
        {
            get
            {
                return "LQF";
            }
        }

        /// <summary>
        /// The 'as' returns null for a non-LQF sentence; the getters dereference it directly,
        /// relying on the constructor and Update to store only LQF sentences.
        /// </summary>
        private LinkQuestLqfDataSentence LinkQuestLqfDataSentence
        {
            get { return DataSentence as LinkQuestLqfDataSentence; }
        }

        [Category("Data"), DisplayName("Date"), Description("Message date")]
        public string MessageDate
        {
            // Date and time come from two members: the date is formatted from DateTime through the
            // ToDateString extension, the time from MessageTime with plain ToString.
            get { return LinkQuestLqfDataSentence.DateTime.ToDateString(); }
        }

        [Category("Data"), DisplayName("Time"), Description("Message time")]
        public string MessageTime
        {
            get { return LinkQuestLqfDataSentence.MessageTime.ToString(); }
        }

        [Category("Data"), DisplayName("Target"), Description("Target number")]
        public string TpCode
        {
            get { return LinkQuestLqfDataSentence.Id.ToString(); }
        }

        /// <summary>
        /// Ship position comes from ShipGeographic2D, while target latitude, longitude and depth,
        /// and the ship heading, come from the nested UsblData object.
        /// </summary>
        [Category("Data"), DisplayName("Ship Latitude")]
        public string ShipLatitude
        {
            get { return LinkQuestLqfDataSentence.ShipGeographic2D.Lat.ToString(); }
        }

        [Category("Data"), DisplayName("Ship Longitude")]
        public string ShipLongitude
        {
            get { return LinkQuestLqfDataSentence.ShipGeographic2D.Lon.ToString(); }
        }

        [Category("Data"), DisplayName("Ship Heading")]
        public string ShipHeading
        {
            get { return LinkQuestLqfDataSentence.UsblData.VesselHeading.ToString(); }
        }

        [Category("Data"), DisplayName("Target Latitude")]
        public string TargetLatitude
        {
            get { return LinkQuestLqfDataSentence.UsblData.Geographic2D.Lat.ToString(); }
        }

        [Category("Data"), DisplayName("Target Longitude")]
        public string TargetLongitude
        {
            get { return LinkQuestLqfDataSentence.UsblData.Geographic2D.Lon.ToString(); }
        }

        [Category("Data"), DisplayName("Target Depth")]
        public string TargetDepth
        {
            get { return LinkQuestLqfDataSentence.UsblData.Depth.ToString(); }
        }
    }
}
