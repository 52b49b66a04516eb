/*
 * Shows a LinkQuest TP2 USBL sentence as read-only strings under the Data category of a
 * property-grid style view. A private accessor casts the base DataSentence to
 * LinkQuestTp2DataSentence, and each getter formats one of its values with ToString when read.
 * Update accepts only TP2 sentences, so the cast keeps matching after construction.
 */
using System.ComponentModel;
using ElleVo.IO.Usbl.DataSentences;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Usbl.ViewModels
{
    [DisplayName("TP2")]
    internal class LinkQuestTp2DataSentenceViewModel : DataSentenceViewModel
    {
        public LinkQuestTp2DataSentenceViewModel(LinkQuestTp2DataSentence tp2DataSentence)
            : base(tp2DataSentence)
        {
        }

        /// <summary>
        /// Sentences of any other type are ignored and the previous TP2 sentence stays on display;
        /// nothing is cached, so an accepted sentence appears on the next read.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is LinkQuestTp2DataSentence)
            {
                if (dataSentence is LinkQuestTp2DataSentence tp2DataSentence)
                {
                    DataSentence = tp2DataSentence;
                }
            }
        }

        [Browsable(false)]
        public override string Name
        {
            get
            {
                return "TP2";
            }
        }

        /// <summary>
        /// The 'as' gives null rather than an exception for a mismatched type; the getters
        /// dereference it directly, relying on the stored sentence always being a TP2 one.
        /// </summary>
        private LinkQuestTp2DataSentence LinkQuestTp2DataSentence
        {
            get { return DataSentence as LinkQuestTp2DataSentence; }
        }

        [Category("Data"), DisplayName("Time"), Description("Message time")]
        public string MessageTime
        {
            get { return LinkQuestTp2DataSentence.MessageTime.ToString(); }
        }

        [Category("Data"), DisplayName("Target"), Description("Target number")]
        public string TpCode
        {
            get { return LinkQuestTp2DataSentence.Id.ToString(); }
        }

        [Category("Data"), DisplayName("Ship Heading"), Description("Ship heading")]
        public string ShipHeading
        {
            get { return LinkQuestTp2DataSentence.UsblData.VesselHeading.ToString(); }
        }

        /// <summary>
        /// Bearing and slant range are read straight from the sentence, whereas heading and the
        /// X/Y/Z offsets come from its nested UsblData object.
        /// </summary>
        [Category("Data"), DisplayName("Target Bearing"), Description("Bearing to target")]
        public string TargetBearing
        {
            get { return LinkQuestTp2DataSentence.TargetBearing.ToString(); }
        }

        [Category("Data"), DisplayName("Slant Range"), Description("Slant range to Target")]
        public string SlantRange
        {
            get { return LinkQuestTp2DataSentence.SlantRange.ToString(); }
        }

        /// <summary>
        /// The X, Y and Z offsets map to UsblDataX, UsblDataY and UsblDataZ and use the
        /// parameterless ToString, so no rounding or units are applied here.
        /// </summary>
        [Category("Data"), DisplayName("XOffset"), Description("X distance to target")]
        public string XOffset
        {
            get { return LinkQuestTp2DataSentence.UsblData.UsblDataX.ToString(); }
        }

        [Category("Data"), DisplayName("YOffset"), Description("Y distance to target")]
        public string YOffset
        {
            get { return LinkQuestTp2DataSentence.UsblData.UsblDataY.ToString(); }
        }

        [Category("Data"), DisplayName("ZOffset"), Description("Z distance to target")]
        public string ZOffset
        {
            get { return LinkQuestTp2DataSentence.UsblData.UsblDataZ.ToString(); }
        }
    }
}
