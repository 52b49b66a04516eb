/*
 * Presents a TrdiPd4 sentence as read-only text properties grouped under PD4 for a property grid.
 * The model is passed to the base class at construction, and Update later swaps in newer
 * sentences. Each property reads the current sentence through a typed accessor on every get, so
 * displayed values follow the latest accepted sentence.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Trdi.ViewModels
{
    using Caliburn.Micro;
    using ElleVo.IO.Trdi.Models;
    using ElleVo.NavViewCore.Observations;
    using ElleVo.NavViewCore.Observations.ViewModels;
    using System.ComponentModel;

    [DisplayName("TRDI DVL")]
    public class TRdiPd4ViewModel : DataSentenceViewModel
    {
        public TRdiPd4ViewModel(TrdiPd4 pd4) : base(pd4)
        {
        }

        /// <summary>
        /// Sentences of any other type are ignored, so the view keeps the last PD4 sentence instead
        /// of being cleared.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is TrdiPd4 pd4)
            {
                DataSentence = pd4;
            }
        }

        /// <summary>
        /// Browsable(false) keeps this name out of the property grid rows.
        /// </summary>
        [Browsable(false)]
        public override string Name => "PD4 Velocity";

        /// <summary>
        /// Yields null if the stored sentence is not a TrdiPd4, so every property below depends on
        /// only that type being stored.
        /// </summary>
        private TrdiPd4 TrdiPd4DataSentence => DataSentence as TrdiPd4;

        /// <summary>
        /// Each part is padded to at least two digits, with spaces between and a dot before the
        /// milliseconds. For example, 9, 5, 7, 3 gives "09 05 07.03", and a millisecond value of
        /// 123 stays "123".
        /// </summary>
        [Category("PD4"), DisplayName("DVL Time"), Description("DVL Time")]
        public string DvlTime => $"{TrdiPd4DataSentence.PingTimeHr:00} {TrdiPd4DataSentence.PingTimeMin:00} {TrdiPd4DataSentence.PingTimeSec:00}.{TrdiPd4DataSentence.PingTimeMs:00}";
        
        /// <summary>
        /// Rounded to two decimals, so 12.346 shows as "12.35°".
        /// </summary>
        [Category("PD4"), DisplayName("Water temperature")]
        public string Temperature => $"{TrdiPd4DataSentence.WaterTemperature:0.00}°";

        [Category("PD4"), DisplayName("Speed of sound")]
        public string SoundSpeed => TrdiPd4DataSentence.SoundSpeed.ToString();

        [Category("PD4"), DisplayName("XVelocity"), Description("XVelocity")]
        public string XVelocity => TrdiPd4DataSentence.XBottomVelocity.ToString();

        [Category("PD4"), DisplayName("YVelocity"), Description("YVelocity")]
        public string YVelocity => TrdiPd4DataSentence.YBottomVelocity.ToString();

        [Category("PD4"), DisplayName("ZVelocity"), Description("ZVelocity")]
        public string ZVelocity => TrdiPd4DataSentence.ZBottomVelocity.ToString();

        [Category("PD4"), DisplayName("EVelocity"), Description("EVelocity")]
        public string EVelocity => TrdiPd4DataSentence.EBottomVelocity.ToString();

        [Category("PD4"), DisplayName("Beam 1 Range"), Description("Beam 1 Range")]
        public string Beam1Range => TrdiPd4DataSentence.Beam1Range.ToString();

        [Category("PD4"), DisplayName("Beam 2 Range"), Description("Beam 2 Range")]
        public string Beam2Range => TrdiPd4DataSentence.Beam2Range.ToString();

        [Category("PD4"), DisplayName("Beam 3 Range"), Description("Beam 3 Range")]
        public string Beam3Range => TrdiPd4DataSentence.Beam3Range.ToString();

        [Category("PD4"), DisplayName("Beam 4 Range"), Description("Beam 4 Range")]
        public string Beam4Range => TrdiPd4DataSentence.Beam4Range.ToString();
    }
}
