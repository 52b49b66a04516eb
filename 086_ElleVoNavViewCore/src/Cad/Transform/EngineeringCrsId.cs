/*
 * Numeric codes for engineering coordinate systems named after length units.
 */
namespace ElleVo.NavViewCore.Cad.Transform {
    public enum EngineeringCrsId {
        Metre = 1,
        Millimetre = 2,
        Centimetre = 3,
        Foot = 4,
        UsSurveyFoot = 5,
        Inches = 6,
        MaxId = 10
    }
}
