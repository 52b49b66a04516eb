/*
 * Mirrors the PD4 view model for TrdiPd5 sentences, exposing the same readings as text properties
 * grouped under PD5. The sentence given at construction goes to the base class, and Update
 * replaces it only with another TrdiPd5. Every property getter reads through one typed accessor,
 * so each get reflects whichever sentence was stored last.
 */
namespace ElleVo.IO.Trdi.ViewModels
{
    using Caliburn.Micro;
    using ElleVo.IO.Trdi.Models;
    using ElleVo.NavViewCore.Observations;
    using ElleVo.NavViewCore.Observations.ViewModels;
    using System.ComponentModel;

    [DisplayName("TRDI DVL")]
    public class TRdiPd5ViewModel : DataSentenceViewModel
    {
        public TRdiPd5ViewModel(TrdiPd5 pd5) : base(pd5)
        {
        }

        /// <summary>
        /// A sentence of another type leaves the current PD5 data in place untouched.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is TrdiPd5 pd5)
            {
                DataSentence = pd5;
            }
        }

        /// <summary>
        /// Hidden from the property grid by Browsable(false).
        /// </summary>
        [Browsable(false)]
        public override string Name => "PD5 Velocity";

        /// <summary>
        /// Returns null rather than throwing when the stored sentence has another type. The getters
        /// below then dereference that null, so only TrdiPd5 sentences may be stored.
        /// </summary>
        private TrdiPd5 TrdiPd5DataSentence => DataSentence as TrdiPd5;

        /// <summary>
        /// Hour, minute and second use two-digit padding, for example 14, 3, 0, 5 gives "14 03
        /// 00.05". The milliseconds part is not capped at two digits.
        /// </summary>
        [Category("PD5"), DisplayName("DVL Time"), Description("DVL Time")]
        public string DvlTime => $"{TrdiPd5DataSentence.PingTimeHr:00} {TrdiPd5DataSentence.PingTimeMin:00} {TrdiPd5DataSentence.PingTimeSec:00}.{TrdiPd5DataSentence.PingTimeMs:00}";
        
        /// <summary>
        /// Two fixed decimals plus a degree sign, for example 8.5 gives "8.50°".
        /// </summary>
        [Category("PD5"), DisplayName("Water temperature")]
        public string Temperature => $"{TrdiPd5DataSentence.WaterTemperature:0.00}°";

        [Category("PD5"), DisplayName("Speed of sound")]
        public string SoundSpeed => TrdiPd5DataSentence.SoundSpeed.ToString();

        [Category("PD5"), DisplayName("XVelocity"), Description("XVelocity")]
        public string XVelocity => TrdiPd5DataSentence.XBottomVelocity.ToString();

        [Category("PD5"), DisplayName("YVelocity"), Description("YVelocity")]
        public string YVelocity => TrdiPd5DataSentence.YBottomVelocity.ToString();

        [Category("PD5"), DisplayName("ZVelocity"), Description("ZVelocity")]
        public string ZVelocity => TrdiPd5DataSentence.ZBottomVelocity.ToString();

        [Category("PD5"), DisplayName("EVelocity"), Description("EVelocity")]
        public string EVelocity => TrdiPd5DataSentence.EBottomVelocity.ToString();

        [Category("PD5"), DisplayName("Beam 1 Range"), Description("Beam 1 Range")]
        public string Beam1Range => TrdiPd5DataSentence.Beam1Range.ToString();

        [Category("PD5"), DisplayName("Beam 2 Range"), Description("Beam 2 Range")]
        public string Beam2Range => TrdiPd5DataSentence.Beam2Range.ToString();

        [Category("PD5"), DisplayName("Beam 3 Range"), Description("Beam 3 Range")]
        public string Beam3Range => TrdiPd5DataSentence.Beam3Range.ToString();

        [Category("PD5"), DisplayName("Beam 4 Range"), Description("Beam 4 Range")]
        public string Beam4Range => TrdiPd5DataSentence.Beam4Range.ToString();
    }
}
