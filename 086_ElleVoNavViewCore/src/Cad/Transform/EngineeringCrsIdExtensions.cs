/*
 * Converts between LengthUnit and EngineeringCrsId in both directions as extension methods. The
 * two switches pair the same five units (millimetre, centimetre, foot, inch, US survey foot) and
 * both fall back to metre, so those five and metre come back unchanged after a round trip, while
 * any other value on either side comes back as metre.
 */
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Cad.Transform
{
    public static class EngineeringCrsIdExtensions
    {
        /// <summary>
        /// Any value without its own case, including Metre, yields EngineeringCrsId.Metre, so the
        /// result is always assigned.
        /// </summary>
        public static EngineeringCrsId FromLengthUnit( this LengthUnit lengthUnit )
        {
            EngineeringCrsId result;

            switch ( lengthUnit )
            {
                case LengthUnit.Millimetre:
                    result = EngineeringCrsId.Millimetre;
                    break;
                case LengthUnit.Centimetre:
                    result = EngineeringCrsId.Centimetre;
                    break;
                case LengthUnit.Foot:
                    result = EngineeringCrsId.Foot;
                    break;
                case LengthUnit.Inch:
                    result = EngineeringCrsId.Inches;
                    break;
                case LengthUnit.UsSurveyFoot:
                    result = EngineeringCrsId.UsSurveyFoot;
                    break;
                case LengthUnit.Metre:
                default:
                    result = EngineeringCrsId.Metre;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Mirror of FromLengthUnit: Inches maps back to Inch, and every identifier without its own
        /// case, Metre included, yields LengthUnit.Metre.
        /// </summary>
        public static LengthUnit ToLengthUnit( this EngineeringCrsId engineeringCrsId )
        {
            LengthUnit result;

            switch ( engineeringCrsId )
            {
                case EngineeringCrsId.Millimetre:
                    result = LengthUnit.Millimetre;
                    break;
                case EngineeringCrsId.Centimetre:
                    result = LengthUnit.Centimetre;
                    break;
                case EngineeringCrsId.Foot:
                    result = LengthUnit.Foot;
                    break;
                case EngineeringCrsId.Inches:
                    result = LengthUnit.Inch;
                    break;
                case EngineeringCrsId.UsSurveyFoot:
                    result = LengthUnit.UsSurveyFoot;
                    break;
                default:
                    result = LengthUnit.Metre;
                    break;
            }

            return result;
        }
    }
}
