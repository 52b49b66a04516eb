/*
 * Shows the fixed-leader configuration of a PD0 ensemble as text. Every public getter re-reads the
 * wrapped FixLeaderDataSentence through typedDataSentence and converts one field, mostly with
 * ToString, so the values follow the latest sentence with no caching. Update replaces the wrapped
 * sentence only with another fixed-leader sentence. FacingDirection and Frequency derive their
 * text from bit flags in AdcpConfig rather than reading a field directly.
 */
using ElleVo.IO.TrdiPd0.Models;
using ElleVo.IO.TrdiPd0;
using ElleVo.NavViewCore.Observations.ViewModels;
using System.ComponentModel;

namespace ElleVo.IO.TrdiPD0.ViewModels
{
    [DisplayName("PD0 Fixed Data")]
    public class Pd0FixLeaderDataSentenceViewModel : DataSentenceViewModel
    {
        public Pd0FixLeaderDataSentenceViewModel(FixLeaderDataSentence model)
            : base(model, null)
        {
            
        }

        public override void Update(ElleVo.NavViewCore.Observations.DataSentence dataSentence)
        {
            // Any other sentence type is dropped silently, and the previous configuration stays
            // displayed.
            if (dataSentence is FixLeaderDataSentence e)
            {
                DataSentence = e;
            }
        }

        /// <summary>
        /// Cast on each access; this class only stores FixLeaderDataSentence values, and the
        /// getters dereference the result without a null check on that basis.
        /// </summary>
        private FixLeaderDataSentence typedDataSentence
        {
            get { return DataSentence as FixLeaderDataSentence; }
        }

        public override string Name
        {
            // Returns the same text as Pd0VarLeaderDataSentenceViewModel.Name; only the
            // DisplayName attributes on the two classes differ.
            get { return "PD0 Data"; }
        }

        /// <summary>
        /// The configuration getters share one Category so a ComponentModel-driven property display
        /// lists them together; DisplayName supplies the label and Description the help text.
        /// </summary>
        [Category("Configuration")]
        [DisplayName("Number of Bins")]
        [Description("Number of bins configured to hold data")]
        public string NumberOfBins
        { get { return typedDataSentence.NBins.ToString(); } }

        [Category("Configuration")]
        [DisplayName("Number of Beams")]
        [Description("Number of beams used")]
        public string NumberOfBeams
        { get { return typedDataSentence.NBeams.ToString(); } }

        [Category("Configuration")]
        [DisplayName("Facing Direction")]
        [Description("Whether the instrument is facing up or down")]
        public string FacingDirection
        {
            get
            {
                // A set UpFacingBeam flag gives Up; every other configuration, including one with
                // no flags set, reads as Down.
                if (typedDataSentence.AdcpConfig.HasFlag(AdcpConfiguration.UpFacingBeam))
                    return "Up";
                else
                    return "Down";
            }
        }

        [Category("Configuration")]
        [DisplayName("Frequency")]
        [Description("Frequency of the instrument")]
        public string Frequency
        {
            get
            {
                // HasFlag is true only when all bits of the tested value are present in
                // AdcpConfig, so the chain reports the first frequency, checked from 75 kHz
                // upward, whose bits match. If both the 75 kHz and 300 kHz flags were set, it
                // would show "75 Khz". When none match, it falls through to "2400 Khz" rather than
                // signalling an unknown value.
                if (typedDataSentence.AdcpConfig.HasFlag(AdcpConfiguration.Freq75Khz))
                    return "75 Khz";
                else if (typedDataSentence.AdcpConfig.HasFlag(AdcpConfiguration.Freq150Khz))
                    return "150 Khz";
                else if (typedDataSentence.AdcpConfig.HasFlag(AdcpConfiguration.Freq300Khz))
                    return "300 Khz";
                else if (typedDataSentence.AdcpConfig.HasFlag(AdcpConfiguration.Freq600Khz))
                    return "600 Khz";
                else if (typedDataSentence.AdcpConfig.HasFlag(AdcpConfiguration.Freq1200Khz))
                    return "1200 Khz";
                else
                    return "2400 Khz";
            }
        }

        [Category("Configuration")]
        [DisplayName("Pings Per Ensemble")]
        [Description("Number of pings per ensemble")]
        public string PingsPerEnsemble
        { get { return typedDataSentence.PingsPerEnsemble.ToString(); } }

        [Category("Configuration")]
        [DisplayName("Bin Length")]
        [Description("Length of a single bin")]
        public string BinLength
        { get { return typedDataSentence.BinLength.ToString(); } }

        /// <summary>
        /// Shown with plain ToString, so the number carries no unit text.
        /// </summary>
        [Category("Configuration")]
        [DisplayName("Velocity Error Max")]
        [Description("Threshhold at which velocity data is rejected")]
        public string ErrVelocityMax
        { get { return typedDataSentence.ErrVelocityMax.ToString(); } }

        [Category("Configuration")]
        [DisplayName("Coordinate System")]
        [Description("The coordinate transformation processing parameters")]
        public string CoordinateSystem
        { get { return typedDataSentence.CoordSystemParms.ToString(); } }

        [Category("Configuration")]
        [DisplayName("Heading Alignment")]
        [Description("Misalignment between instrument and ship")]
        public string HeadingAlignment
        { get { return typedDataSentence.HeadingAlignment.ToString(); } }

        [Category("Configuration")]
        [DisplayName("Heading Bias")]
        [Description("Entered heading bias correction")]
        public string HeadingBias
        { get { return typedDataSentence.HeadingBias.ToString(); } }

        [Category("Configuration")]
        [DisplayName("Dist to Bin 1")]
        [Description("The distance to the middle of the first depth cell (bin)")]
        public string DistanceToBin1Middle
        { get { return typedDataSentence.DistanceToBin1Middle.ToString(); } }

        [Category("Configuration")]
        [DisplayName("Transmit Length")]
        [Description("Length of the transmit pulse")]
        public string TransmitLength
        { get { return typedDataSentence.TransmitLength.ToString(); } }

        /// <summary>
        /// The sensor fields and CoordinateSystem use plain ToString, so their text depends
        /// entirely on how their own types format themselves.
        /// </summary>
        [Category("Configuration")]
        [DisplayName("Available Sensors")]
        [Description("Which environmental sensors are available")]
        public string AvailableSensors
        { get { return typedDataSentence.AvailableSensors.ToString(); } }

        [Category("Configuration")]
        [DisplayName("Sensor Source")]
        [Description("The selected source of environmental sensor data")]
        public string SensorSource
        { get { return typedDataSentence.SensorSource.ToString(); } }

    }
}
