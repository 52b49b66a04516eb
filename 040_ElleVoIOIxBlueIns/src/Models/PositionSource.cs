/*
 * Chosen position source. Values follow declaration order, from None 0 through Auto 3.
 */
namespace ElleVo.IO.IxBlueIns.Models
{
    #region Public Enumerations

    public enum PositionSource
    {
        None,
        GPS,
        USBL,
        Auto,
    };

    #endregion Public Enumerations
}
