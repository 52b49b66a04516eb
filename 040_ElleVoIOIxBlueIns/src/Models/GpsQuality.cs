/*
 * GPS fix quality stored in a byte, with values 0 to 6.
 */
namespace ElleVo.IO.IxBlueIns.Models
{
    #region Public Enumerations

    public enum GpsQuality : byte
    {
        Invalid = 0,

        Natural = 1,

        Differential = 2,

        Military = 3,

        Rtk = 4,

        FloatRtk = 5,

        Other = 6,

        // The names of the GPS provider settings.
        DataInvalid = Invalid,
        /// <summary>
        /// These aliases share values with the members above, so ToString on such a value may
        /// return either name.
        /// </summary>
        SpsNaturalPositioning = Natural,
        SpsDifferentialPositioning = Differential,
        SpsMilitaryPositioning = Military,
        RtkFixed = Rtk,
        RtkFloat = FloatRtk,
    };

    #endregion Public Enumerations
}
