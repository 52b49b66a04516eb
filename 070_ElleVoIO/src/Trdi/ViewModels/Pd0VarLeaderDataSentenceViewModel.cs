/*
 * Presents the variable-leader part of a PD0 ensemble as text properties grouped for a property
 * grid: ensemble number, environment and attitude readings. Update swaps in each new sentence and
 * the typed accessor reads it back, so the getters format the current values on every read.
 * Attitude angles and their standard deviations share the angle helper, while salinity is shown
 * with plain ToString and no unit.
 */
using System.ComponentModel;
using ElleVo.Common.Helpers;
using ElleVo.IO.Trdi.Models;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Trdi.ViewModels
{
    [DisplayName("PD0 Variable Data")]
    public class Pd0VarLeaderDataSentenceViewModel : DataSentenceViewModel
    {
        public Pd0VarLeaderDataSentenceViewModel(VarLeaderDataSentence model)
            : base(model)
        {
        }

        [Category("Data")]
        [DisplayName("Ensemble Number")]
        public string EnsembleNumber => typedDataSentence.EnsembleNumber.ToString();

        [Category("Environmental")]
        [DisplayName("Sound Velocity")]
        [Description("ADCP Sound Velocity")]
        public string SpeedOfSound => typedDataSentence.SpeedOfSound.ToSoundVelocityDisplayString();

        [Category("Environmental")]
        [DisplayName("Temperature")]
        [Description("ADCP Temperature")]
        public string Temperature => typedDataSentence.Temperature.ToTemperatureDisplayString();

        [Category("Environmental")]
        [DisplayName("Salinity")]
        [Description("ADCP Salinity")]
        public string Salinity => typedDataSentence.Salinity.ToString();

        [Category("Data")]
        [DisplayName("Depth")]
        [Description("ADCP Depth")]
        public string Depth => typedDataSentence.Depth.ToDisplayElevationString();

        [Category("Attitude")]
        [DisplayName("Heading")]
        [Description("ADCP Heading")]
        public string Heading => typedDataSentence.Heading.ToDisplayAngleString();

        [Category("Attitude")]
        [DisplayName("Pitch")]
        [Description("ADCP Pitch")]
        public string Pitch => typedDataSentence.Pitch.ToDisplayAngleString();

        [Category("Attitude")]
        [DisplayName("Roll")]
        [Description("ADCP Roll")]
        public string Roll => typedDataSentence.Roll.ToDisplayAngleString();

        [Category("Attitude Errors")]
        [DisplayName("Heading σ")]
        [Description("ADCP Heading σ")]
        public string HeadingError => typedDataSentence.HeadingStddev.ToDisplayAngleString();

        [Category("Attitude Errors")]
        [DisplayName("Pitch σ")]
        [Description("ADCP Pitch σ")]
        public string PitchError => typedDataSentence.PitchStddev.ToDisplayAngleString();

        [Category("Attitude Errors")]
        [DisplayName("Roll σ")]
        [Description("ADCP Roll σ")]
        public string RollError => typedDataSentence.RollStddev.ToDisplayAngleString();


        /// <summary>
        /// Cast with as, so it is null for any other sentence type. The getters above dereference
        /// it without a check and depend on Update storing only a VarLeaderDataSentence.
        /// </summary>
        private VarLeaderDataSentence typedDataSentence => DataSentence as VarLeaderDataSentence;

        public override string Name => "PD0 Data";

        /// <summary>
        /// Sentences of any other type are ignored, leaving the last variable-leader data in place.
        /// Inside this block, the pattern variable shadows the accessor of the same name.
        /// </summary>
        public override void Update(NavViewCore.Observations.DataSentence dataSentence)
        {
            if (dataSentence is VarLeaderDataSentence typedDataSentence)
            {
                DataSentence = typedDataSentence;
            }
        }
    }
}
