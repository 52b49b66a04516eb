/*
 * Selects a DVL reference. By declaration order, None is 0, Bottom is 1 and WaterColumn is 2.
 */
namespace ElleVo.IO.IxBlueIns.Models
{
    #region Public Enumerations

    public enum DvlSource
    {
        None,
        Bottom,
        WaterColumn,
    };

    #endregion Public Enumerations
}
