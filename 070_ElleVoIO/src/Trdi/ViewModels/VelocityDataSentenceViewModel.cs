/*
 * Shows a VelocityDataSentence as text rows under a Data category: four averaged velocities and
 * the coordinate system type. Update accepts only that sentence type, and each getter reads the
 * current one through a typed accessor.
 */
namespace ElleVo.IO.Trdi.ViewModels
{
    using ElleVo.IO.Trdi.Models;
    using ElleVo.NavViewCore.Observations;
    using ElleVo.NavViewCore.Observations.ViewModels;
    using System.ComponentModel;

    [DisplayName("Velocity Data")]
    public class VelocityDataSentenceViewModel : DataSentenceViewModel
    {
        public VelocityDataSentenceViewModel(VelocityDataSentence model) : base(model)
        {
        }

        /// <summary>
        /// Formatting is left to the ToSpeedDisplayString extension, and the other three velocities
        /// follow the same pattern.
        /// </summary>
        [Category("Data"), DisplayName("Velocity1"), Description("Velocity1")]
        public string Velocity1 => typedDataSentence.AvgVelocity1.ToSpeedDisplayString();

        [Category("Data"), DisplayName("Velocity2"), Description("Velocity2")]
        public string Velocity2 => typedDataSentence.AvgVelocity2.ToSpeedDisplayString();

        [Category("Data"), DisplayName("Velocity3"), Description("Velocity3")]
        public string Velocity3 => typedDataSentence.AvgVelocity3.ToSpeedDisplayString();

        [Category("Data"), DisplayName("Velocity4"), Description("Velocity4")]
        public string Velocity4 => typedDataSentence.AvgVelocity4.ToSpeedDisplayString();

        [Category("Data"), DisplayName("ReferenceFrame"), Description("Reference")] 
        public string Reference => typedDataSentence.CoordSysType.ToString();

        /// <summary>
        /// Null when the stored sentence is not a VelocityDataSentence, which every getter above
        /// relies on never happening.
        /// </summary>
        private VelocityDataSentence typedDataSentence => DataSentence as VelocityDataSentence;

        /// <summary>
        /// Any other sentence type is dropped, and the previous velocity data stays displayed.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is VelocityDataSentence @value)
            {
                DataSentence = @value;
            }
        }

        public override string Name => "Velocity Data";
    }
}
