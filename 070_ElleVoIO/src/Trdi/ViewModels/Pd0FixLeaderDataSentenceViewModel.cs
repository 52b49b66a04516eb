/*
 * Presents the fixed-leader part of a PD0 ensemble as read-only text properties for a property
 * grid. Update swaps in the held sentence and the typed accessor reads it back, so every getter
 * formats the latest fixed-leader values on each read instead of caching them. The
 * System.ComponentModel Category, DisplayName and Description attributes set how a grid groups and
 * labels each entry. Distances, speeds and angles go through the shared ElleVo helper extensions
 * for unit formatting.
 */
using System.ComponentModel;
using ElleVo.Common.Helpers;
using ElleVo.IO.Trdi.Models;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Trdi.ViewModels
{
    [DisplayName("PD0 Fixed Data")]
    public class Pd0FixLeaderDataSentenceViewModel : DataSentenceViewModel
    {
        public Pd0FixLeaderDataSentenceViewModel(FixLeaderDataSentence model)
            : base(model)
        {
        }

        /// <summary>
        /// Accepts only a FixLeaderDataSentence. Any other sentence type is ignored and the held
        /// sentence stays in place, so the getters keep showing the last matching data.
        /// </summary>
        public override void Update(NavViewCore.Observations.DataSentence dataSentence)
        {
            if (dataSentence is FixLeaderDataSentence typedDataSentence)
            {
                DataSentence = typedDataSentence;
            }
        }

        /// <summary>
        /// Uses as, so it yields null when the held sentence is of another type. Every getter below
        /// dereferences it without a null check, relying on Update only ever storing a
        /// FixLeaderDataSentence.
        /// </summary>
        private FixLeaderDataSentence typedDataSentence => DataSentence as FixLeaderDataSentence;
        public override string Name => "PD0 Data";

        [Category("Configuration")]
        [DisplayName("Number of Bins")]
        [Description("Number of bins configured to hold data")]
        public string NumberOfBins => typedDataSentence.NBins.ToString();

        [Category("Configuration")]
        [DisplayName("Number of Beams")]
        [Description("Number of beams used")]
        public string NumberOfBeams => typedDataSentence.NBeams.ToString();

        [Category("Configuration")]
        [DisplayName("Facing Direction")]
        [Description("Whether the instrument is facing up or down")]
        public string FacingDirection => typedDataSentence.AdcpConfig
            .HasFlag(AdcpConfiguration.UpFacingBeam).ToString();

        [Category("Configuration")]
        [DisplayName("Frequency")]
        [Description("Frequency of the instrument")]
        public string Frequency
        {
            // Checks the frequency flags from lowest to highest and returns the first one set, so
            // if several bits are set the lowest frequency wins. When none of the five listed
            // flags is set, the value falls through to 2400 Khz.
            get
            {
                if (typedDataSentence.AdcpConfig.HasFlag(AdcpConfiguration.Freq75Khz))
                    return "75 Khz";
                if (typedDataSentence.AdcpConfig.HasFlag(AdcpConfiguration.Freq150Khz))
                    return "150 Khz";
                if (typedDataSentence.AdcpConfig.HasFlag(AdcpConfiguration.Freq300Khz))
                    return "300 Khz";
                if (typedDataSentence.AdcpConfig.HasFlag(AdcpConfiguration.Freq600Khz))
                    return "600 Khz";
                if (typedDataSentence.AdcpConfig.HasFlag(AdcpConfiguration.Freq1200Khz))
                    return "1200 Khz";

                return "2400 Khz";
            }
        }


        [Category("Configuration")]
        [DisplayName("Pings Per Ensemble")]
        [Description("Number of pings per ensemble")]
        public string PingsPerEnsemble => typedDataSentence.PingsPerEnsemble.ToString();

        [Category("Configuration")]
        [DisplayName("Bin Length")]
        [Description("Length of a single bin")]
        public string BinLength => typedDataSentence.BinLength.ToDistanceString();

        [Category("Configuration")]
        [DisplayName("Velocity Error Max")]
        [Description("Threshhold at which velocity data is rejected")]
        public string ErrVelocityMax => typedDataSentence.ErrVelocityMax.ToSpeedDisplayString();


        [Category("Configuration")]
        [DisplayName("Heading Alignment")]
        [Description("Misalignment between instrument and ship")]
        public string HeadingAlignment => typedDataSentence.HeadingAlignment.ToDisplayAngleString();


        [Category("Configuration")]
        [DisplayName("Heading Bias")]
        [Description("Entered heading bias correction")]
        public string HeadingBias => typedDataSentence.HeadingBias.ToDisplayAngleString();

        [Category("Configuration")]
        [DisplayName("Dist to Bin 1")]
        [Description("Distance to the centre of bin 1")]
        public string DistanceToBin1Middle => typedDataSentence.DistanceToBin1Middle.ToDistanceString();

        [Category("Configuration")]
        [DisplayName("Transmit Length")]
        [Description("Length of the transmit pulse")]
        public string TransmitLength => typedDataSentence.TransmitLength.ToDistanceString();
    }
}
