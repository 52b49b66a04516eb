/*
 * Shows one V-LOC sentence in a property grid. Each property in the Data category reads straight
 * from the sentence held in the base DataSentence, so the grid always reflects whichever sentence
 * was stored last. Update replaces that sentence only when the incoming one is a VLocMessage. The
 * DisplayName and Category attributes decide how each value is labelled and grouped, and Name is
 * kept out of the grid.
 */
using System;
using System.ComponentModel;
using ElleVo.Common.Units;
using ElleVo.IO.Forssea.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Forssea.ViewModels
{
    /// <summary>
    /// Property grid model for one V-LOC sentence: its Data category lists the decoded values.
    /// </summary>
    [DisplayName("V-LOC")]
    internal class VLocMessageViewModel : DataSentenceViewModel
    {
        public VLocMessageViewModel(VLocMessage dataSentence)
            : base(dataSentence, null)
        {
        }

        /// <summary>
        /// Only a VLocMessage replaces the shown data; other sentences leave the last values in the grid.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is VLocMessage sentence)
            {
                // Storing the sentence in the base property is all an update takes, because the
                // getters below copy nothing and reread it on every access.
                DataSentence = sentence;
            }
        }

        /// <summary>
        /// Browsable(false) hides Name from the grid while it still overrides the base name.
        /// </summary>
        [Browsable(false)]
        public override string Name => "V-LOC";

        /// <summary>
        /// The as-cast gives null for any other sentence type, and each getter below would then
        /// throw NullReferenceException. Within this class, only a VLocMessage is ever stored: the
        /// constructor takes one and Update checks for one.
        /// </summary>
        private VLocMessage Sentence => DataSentence as VLocMessage;

        /// <summary>
        /// Values are read on demand, so after Update a grid refresh shows the new sentence without
        /// any copying here.
        /// </summary>
        [Category("Data")]
        [DisplayName("Message type")]
        public MessageType MessageType => Sentence.MessageType;

        [Category("Data")]
        [DisplayName("UTC time")]
        public DateTime UtcDateTime => Sentence.UtcDateTime;

        [Category("Data")]
        [DisplayName("Marker count")]
        public int MarkerCount => Sentence.MarkerCount;

        [Category("Data")]
        [DisplayName("Marker id")]
        public int MarkerId => Sentence.MarkerId;

        [Category("Data")]
        [DisplayName("Trust")]
        public int Trust => Sentence.Trust;

        [Category("Data")]
        [DisplayName("X")]
        public Length X => Sentence.X;

        [Category("Data")]
        [DisplayName("Y")]
        public Length Y => Sentence.Y;

        [Category("Data")]
        [DisplayName("Z")]
        public Length Z => Sentence.Z;

        [Category("Data")]
        [DisplayName("Roll")]
        public Angle Roll => Sentence.Roll;

        [Category("Data")]
        [DisplayName("Pitch")]
        public Angle Pitch => Sentence.Pitch;

        [Category("Data")]
        [DisplayName("Yaw")]
        public Angle Yaw => Sentence.Yaw;

        [Category("Data")]
        [DisplayName("Absolute roll")]
        public Angle AbsRoll => Sentence.AbsRoll;

        [Category("Data")]
        [DisplayName("Absolute pitch")]
        public Angle AbsPitch => Sentence.AbsPitch;

        [Category("Data")]
        [DisplayName("Absolute heading")]
        public Angle AbsHeading => Sentence.AbsHeading;

        /// <summary>
        /// Each standard deviation has the same unit type as the value it belongs to: Length for X,
        /// Y and Z, and Angle for roll, pitch and yaw.
        /// </summary>
        [Category("Data")]
        [DisplayName("X std dev")]
        public Length XStdDev => Sentence.XStdDev;

        [Category("Data")]
        [DisplayName("Y std dev")]
        public Length YStdDev => Sentence.YStdDev;

        [Category("Data")]
        [DisplayName("Z std dev")]
        public Length ZStdDev => Sentence.ZStdDev;

        [Category("Data")]
        [DisplayName("Roll std dev")]
        public Angle RollStdDev => Sentence.RollStdDev;

        [Category("Data")]
        [DisplayName("Pitch std dev")]
        public Angle PitchStdDev => Sentence.PitchStdDev;

        [Category("Data")]
        [DisplayName("Yaw std dev")]
        public Angle YawStdDev => Sentence.YawStdDev;

        [Category("Data")]
        [DisplayName("MEMS roll")]
        public Angle MemsRoll => Sentence.MemsRoll;

        [Category("Data")]
        [DisplayName("MEMS pitch")]
        public Angle MemsPitch => Sentence.MemsPitch;
    }
}
