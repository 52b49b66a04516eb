/*
 * Internal byte-sized validity marker in which Invalid is 0 and Valid is 1.
 */
namespace ElleVo.IO.IxBlueIns.Models
{
    #region Private Enumerations

    internal enum ValidityFlag : byte
    {
        Invalid = 0,

        Valid = 1,
    };

    #endregion Private Enumerations
}
