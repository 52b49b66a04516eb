/*
 * Exposes the variable-leader data of a PD0 ensemble as display strings grouped by Category. These
 * cover the ensemble number, environmental readings, attitude and attitude standard deviations.
 * Each getter reads the wrapped VarLeaderDataSentence via typedDataSentence and formats it on
 * demand. A call to Update with a newer variable-leader sentence therefore changes every value at
 * the next read.
 */
using ElleVo.IO.TrdiPd0.Models;
using ElleVo.IO.TrdiPd0;
using ElleVo.NavViewCore.Observations.ViewModels;
using System.ComponentModel;

namespace ElleVo.IO.TrdiPD0.ViewModels
{
    [DisplayName("PD0 Variable Data")]
    public class Pd0VarLeaderDataSentenceViewModel : DataSentenceViewModel
    {
        public Pd0VarLeaderDataSentenceViewModel(VarLeaderDataSentence model)
            : base(model, null)
        {
           
        }

        /// <summary>
        /// The only property here without a Description attribute; its DisplayName alone labels it.
        /// </summary>
        [Category("Data")]
        [DisplayName("Ensemble Number")]
        public string EnsembleNumber
        { get { return this.typedDataSentence.EnsembleNumber.ToString(); } }

        [Category("Environmental")]
        [DisplayName("Sound Velocity")]
        [Description("ADCP Sound Velocity")]
        public string SpeedOfSound
        { get { return this.typedDataSentence.SpeedOfSound.ToSoundVelocityDisplayString(); } }

        [Category("Environmental")]
        [DisplayName("Temperature")]
        [Description("ADCP Temperature")]
        public string Temperature
        { get { return this.typedDataSentence.Temperature.ToTemperatureDisplayString(); } }

        /// <summary>
        /// Salinity uses plain ToString, unlike its environmental neighbours, which use dedicated
        /// display formatters.
        /// </summary>
        [Category("Environmental")]
        [DisplayName("Salinity")]
        [Description("ADCP Salinity")]
        public string Salinity
        { get { return this.typedDataSentence.Salinity.ToString(); } }

        [Category("Data")]
        [DisplayName("Depth")]
        [Description("ADCP Depth")]
        public string Depth
        { get { return this.typedDataSentence.Depth.ToDisplayElevationString(); } }

        /// <summary>
        /// Heading, pitch and roll share the angle formatter with their σ counterparts below, so
        /// each value and its standard deviation display in matching form.
        /// </summary>
        [Category("Attitude")]
        [DisplayName("Heading")]
        [Description("ADCP Heading")]
        public string Heading
        { get { return this.typedDataSentence.Heading.ToDisplayAngleString(); } }

        [Category("Attitude")]
        [DisplayName("Pitch")]
        [Description("ADCP Pitch")]
        public string Pitch
        { get { return this.typedDataSentence.Pitch.ToDisplayAngleString(); } }

        [Category("Attitude")]
        [DisplayName("Roll")]
        [Description("ADCP Roll")]
        public string Roll
        { get { return this.typedDataSentence.Roll.ToDisplayAngleString(); } }

        [Category("Attitude Errors")]
        [DisplayName("Heading σ")]
        [Description("ADCP Heading σ")]
        public string HeadingError
        { get { return this.typedDataSentence.HeadingStddev.ToDisplayAngleString(); } }

        [Category("Attitude Errors")]
        [DisplayName("Pitch σ")]
        [Description("ADCP Pitch σ")]
        public string PitchError
        { get { return this.typedDataSentence.PitchStddev.ToDisplayAngleString(); } }

        [Category("Attitude Errors")]
        [DisplayName("Roll σ")]
        [Description("ADCP Roll σ")]
        public string RollError
        { get { return this.typedDataSentence.RollStddev.ToDisplayAngleString(); } }

        /// <summary>
        /// Re-cast per access; this class stores only VarLeaderDataSentence values, and the getters
        /// rely on that without a null check.
        /// </summary>
        private VarLeaderDataSentence typedDataSentence
        {
            get { return DataSentence as VarLeaderDataSentence; }
        }

        public override string Name
        { 
            get { return "PD0 Data"; }
        }

        public override void Update(ElleVo.NavViewCore.Observations.DataSentence dataSentence)
        {
            // Other sentence types leave the current sentence unchanged.
            if (dataSentence is VarLeaderDataSentence e)
            {
                DataSentence = e;
            }
        }

    }
}
