/*
 * Presents a subsea telemetry data sentence as a view model whose position, elevation and heading
 * appear as read-only properties grouped under "RX Data", using System.ComponentModel attributes
 * for display names and categories. Update swaps in a new sentence only when it is a subsea
 * telemetry sentence, and every getter reads straight from whichever sentence is currently held.
 */
using System.ComponentModel;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.IO.SubseaTelemetry;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.IO.SubseaTelemetry.ViewModels;

namespace ElleVo.IO.SubseaTelemetry.ViewModels
{
    [DisplayName("Subsea Telemetry")]
    class TelemetryDataSentenceViewModel : DataSentenceViewModel
    {
        public override void Update(DataSentence dataSentence)
        {
            // The as cast yields null both for a null input and for any other sentence type, so
            // those leave the current sentence unchanged.
            var subseaTelemetry = dataSentence as SubseaTelemetryDataSentence;
            if (subseaTelemetry != null)
            {
                this.DataSentence = subseaTelemetry;
            }
        }

        public TelemetryDataSentenceViewModel(SubseaTelemetryDataSentence subseaTelemetry)
            : base(subseaTelemetry, null)
        {
        }

        /// <summary>
        /// The property getters below all read through this cast of the stored base sentence.
        /// </summary>
        private SubseaTelemetryDataSentence SubseaTelemetry => this.DataSentence as SubseaTelemetryDataSentence;

        [Description("Position")]
        [Category("RX Data")]
        [DisplayName("Position")]
        public Geographic2D Geographic2D
        {
            get
            {
                return this.SubseaTelemetry.Wgs84Geographic2D;
            }
        }

        [DisplayName("Elevation")]
        [Category("RX Data")]
        [Description("Elevation")]
        public Length Elevation
        {
            get
            {
                return this.SubseaTelemetry.Elevation;
            }
        }

        [DisplayName("Heading")]
        [Category("RX Data")]
        [Description("Heading")]
        public Angle Heading
        {
            get
            {
                return this.SubseaTelemetry.Heading;
            }
        }

        /// <summary>
        /// Hidden from property-grid display, so the constant name never appears alongside the RX
        /// Data values.
        /// </summary>
        [Browsable(false)]
        public override string Name
        {
            get
            {
                return "Subsea Telemetry";
            }
        }
    }
}
