/*
 * Internal GPS source identifier starting at 1, so the default value 0 has no name.
 */
namespace ElleVo.IO.IxBlueIns.Models
{
    #region Private Enumerations

    internal enum GpsTelegramId : byte
    {
        Gps1 = 1,

        Gps2 = 2,

        ManualGps = 3
    };

    #endregion Private Enumerations
}
