using System;
using System.Globalization;
using System.Text;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Schilling
{
    public class SchillingUhdDataSentence : DataSentence
    {
        /*
            $UHDAT,010.1,0099.2,0026.0,00-00,00+00,1,Heading,Depth,Altitude,Pitch,Roll,IMU_Status_Flag,Comments

            Spec is as follows:
                Heading            degrees 0-360.9
                Depth              meters  4 digits + decimal (i.e 0001.9)
                Altitude           meters  0000.0-9999.9
                Pitch              degrees 2 decimal + sign + 0 decimal "-00+00" to "-99+99"
                Roll               degrees 2 decimal + sign + 0 decimal "-00+00" to "-99+99"
                IMU_Status_Flag    2 integers, first integer reserved for future use
                Comments           ascii text up to 23 characters

            Eg
                "$UHDAT,000.0,0000.0,0000.0,-00+00,-00+00,1,COMMENTS"
        */

        enum Field
        {
            Id             =  0,
            Heading        =  1,
            Depth          =  2,
            Altitude       =  3,
            Pitch          =  4,
            Roll           =  5,
            Telemetry      =  6,
            Comment        =  7,
            MaxLength      =  8,
        }

        /// <summary>
        /// Builds an empty sentence with all values set to zero.
        /// </summary>
        public SchillingUhdDataSentence(TimeSpan systemTime)
            : base(systemTime)
        {
            Heading = new Angle(0);
            Depth = new Length(0);
            Altitude = new Length(0);
            Pitch = new Angle(0);
            Roll = new Angle(0);
        }

        public SchillingUhdDataSentence(TimeSpan systemTime, byte[] data, LengthUnit depthUnit, LengthUnit altitudeUnit)
            : base(systemTime)
        {
            // Splitting on commas only means the checksum, if present, stays attached to the last
            // field read.
            string sentence = Encoding.ASCII.GetString(data, 0, data.Length);
            string[] terms = sentence.Split(',');

            // Fewer than six terms is rejected; Id through Roll, indexes 0 to 5, must all exist
            // before they are read.
            if (terms.Length < 6) throw new ArgumentOutOfRangeException();

            // A field that does not parse becomes Invalid instead of failing the whole sentence,
            // so one bad value does not drop the others.
            if (double.TryParse(terms[(int)Field.Heading], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double result))
            {
                Heading = new Angle(result, AngleUnit.Degrees);
            }
            else
            {
                Heading = Angle.Invalid;
            }

            // Depth is interpreted in the configured unit, not a unit carried in the sentence.
            if (double.TryParse(terms[(int)Field.Depth], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
            {
                Depth = new Length(result, depthUnit);
            }
            else
            {
                Depth = Length.Invalid;
            }

            if (double.TryParse(terms[(int)Field.Altitude], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
            {
                Altitude = new Length(result, altitudeUnit);
            }
            else
            {
                Altitude = Length.Invalid;
            }

            // A pitch or roll in the "-00+00" form does not parse as a number, so it yields
            // Angle.Invalid.
            if (double.TryParse(terms[(int)Field.Pitch], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
            {
                Pitch = new Angle(result, AngleUnit.Degrees);
            }
            else
            {
                Pitch = Angle.Invalid;
            }

            if (double.TryParse(terms[(int)Field.Roll], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
            {
                Roll = new Angle(result, AngleUnit.Degrees);
            }
            else
            {
                Roll = Angle.Invalid;
            }

            // The Telemetry Index [terms[(int)Field.Telemetry] ] is currently always 1,
            // never updated, and not an integer.  It is kept in case different
            // telemetry data types are added in a future version, to avoid changing the
            // format of the incoming data and possibly causing conflicts with existing autotrack software.
            if (terms.Length > (int)Field.Telemetry && int.TryParse(terms[(int)Field.Telemetry], out int telemetryState)) // Convert to integer
            {
                TelemetryState = telemetryState;
            }

            if (terms.Length > (int)Field.Comment)
            {
                Comment = terms[(int)Field.Comment];
            }
        }

        public Angle Heading { get; protected set; }
        public Length Depth { get; protected set; }
        public Length Altitude { get; protected set; }
        public Angle Pitch { get; protected set; }
        public Angle Roll { get; protected set; }

        public int TelemetryState { get; set; }

        public string Comment { get; protected set; }

        public override DataSentenceViewModel ViewModel => new ViewModels.UhdDataSentenceViewModel(this);
    }
}
