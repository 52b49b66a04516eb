/*
 * Selects how a tolerance is shown: fixed radius, error ellipse, or none.
 */
#region Using Directives


#endregion

namespace ElleVo.Vehicles.Models
{
    //---------------------------------------------------------
    public enum ToleranceOption
    {
        FixedRadius,
        ErrorEllipse,
        None
    }
}
