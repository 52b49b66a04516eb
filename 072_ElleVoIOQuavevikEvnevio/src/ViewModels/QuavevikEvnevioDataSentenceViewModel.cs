/*
 * Presents one received QuavevikEvnevio sentence as read-only text properties for a property grid,
 * grouped by their Category attributes into measured Data and Status flags. Each property reads
 * the held sentence on demand through a typed view of the base class's DataSentence, so calling
 * Update changes every shown value at once without copying any fields.
 */
using System.ComponentModel;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.QuavevikEvnevio.ViewModels
{
    [DisplayName("QuavevikEvnevio String")]
    public class QuavevikEvnevioDataSentenceViewModel
        : DataSentenceViewModel
    {
        public QuavevikEvnevioDataSentenceViewModel(QuavevikEvnevioDataSentence quavevikEvnevioDataSentence)
            : base(quavevikEvnevioDataSentence, null)
        {
        }

        /// <summary>
        /// Only a QuavevikEvnevioDataSentence replaces the held sentence; any other sentence type
        /// is ignored, and the previous values stay on display.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is QuavevikEvnevioDataSentence sentence)
            {
                DataSentence = sentence;
            }
        }

        /// <summary>
        /// Browsable(false) keeps this label out of the grid, so only the measurement and status
        /// properties are listed.
        /// </summary>
        [Browsable(false)]
        public override string Name => "QuavevikEvnevio";

        /// <summary>
        /// Both the constructor and Update store only this sentence type, so this cast matches
        /// whenever a sentence is held.
        /// </summary>
        private QuavevikEvnevioDataSentence QuavevikEvnevioDataSentence =>
            DataSentence as QuavevikEvnevioDataSentence;

        /// <summary>
        /// The grid label comes from DisplayName, so this member shows the pressure reading under
        /// its own name; Pitch below likewise shows the sound velocity.
        /// </summary>
        [Category("Data"), DisplayName("Pressure"), Description("Pressure")]
        public string Heading => QuavevikEvnevioDataSentence.Pressure.ToPressureDisplayString();

        [Category("Data"), DisplayName("SoundVelocity"), Description("SoundVelocity")]
        public string Pitch => QuavevikEvnevioDataSentence.SoundVelocity.ToSoundVelocityDisplayString();

        /// <summary>
        /// This value is formatted with ToAgeString rather than an elevation formatter like Depth
        /// and Altitude.
        /// </summary>
        [Category("Data"), DisplayName("TwoWayTraveltimeAltitude"), Description("TwoWayTraveltimeAltitude")]
        public string TwoWayTraveltimeAltitude => QuavevikEvnevioDataSentence.TwoWayTraveltimeAltitude.ToAgeString(1);

        [Category("Data"), DisplayName("Depth"), Description("Depth")]
        public string Depth => QuavevikEvnevioDataSentence.Depth.ToDisplayElevationString();
        [Category("Data"), DisplayName("Altitude"), Description("Altitude")]
        public string Altitude => QuavevikEvnevioDataSentence.Altitude.ToDisplayElevationString();
        
        [Category("Data"), DisplayName("Conductivity"), Description("Conductivity")]
        public string Conductivity => QuavevikEvnevioDataSentence.Conductivity.ToConductivityDisplayString();
        
        [Category("Data"), DisplayName("Temperature"), Description("Temperature")]
        public string Temperature => QuavevikEvnevioDataSentence.Temperature.ToTemperatureDisplayString();
        
        /// <summary>
        /// Each validity flag is shown as "Yes" or "No" instead of the raw boolean.
        /// </summary>
        [Category("Status"), DisplayName("Digiquartz Valid"), Description("DQ Valid")]
        public string DQValid => QuavevikEvnevioDataSentence.DqValid ? "Yes" : "No";

        [Category("Status"), DisplayName("Conductivity Valid"), Description("Conductivity Valid")]
        public string ConductivityValid => QuavevikEvnevioDataSentence.ConductivityValid ? "Yes" : "No";

        [Category("Status"), DisplayName("Altimeter Valid"), Description("Altimeter Valid")]
        public string AltimeterValid => QuavevikEvnevioDataSentence.AltimeterValid ? "Yes" : "No";

        [Category("Status"), DisplayName("Temperature Valid"), Description("Temperature Valid")]
        public string TemperatureValid => QuavevikEvnevioDataSentence.TemperatureValid ? "Yes" : "No";

        [Category("Status"), DisplayName("Sound Velocity Valid"), Description("Sound Velocity Valid")]
        public string SoundVelocityValid => QuavevikEvnevioDataSentence.SoundVelocityValid ? "Yes" : "No";

        [Category("Status"), DisplayName("Salinity Valid"), Description("Salinity Valid")]
        public string SalinityValid => QuavevikEvnevioDataSentence.SalinityValid ? "Yes" : "No";

        /// <summary>
        /// The format is shown by its enum member name through ToString.
        /// </summary>
        [Category("Status"), DisplayName("Evnevio Format"), Description("Format (evnevio raw/proce, or seaking long/short)")]
        public string EvnevioFormat => QuavevikEvnevioDataSentence.EvnevioFormat.ToString();
    }
}
