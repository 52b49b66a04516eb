using System.ComponentModel.Composition;

namespace ElleVo.Common.SeaWaterCalcs
{
    /// <summary>
    /// Selects which gravity formula is used, which changes the gravity computed for a given
    /// latitude.
    /// </summary>
    public enum GravityEquation
    {
        UNESCO83,
        IAG1967,
        IAG1980,
        WGS84,
        Iso80000,

        /// <summary>
        /// The further choices that the IOGP conformance code of the depth-from-pressure
        /// calculation names (no gravity formula, average gravity). No equation is offered for
        /// them, so the gravity calculation does not accept them.
        /// </summary>
        None,
        Average
    }
   
}
