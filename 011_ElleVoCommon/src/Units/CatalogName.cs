/*
 * Names of the catalogues from which unit definitions can come.
 */
using System.ComponentModel.Composition;

namespace ElleVo.Common.Units
{
    public enum CatalogName
    {
        EPSG,
        POSC,
        PRIV,
        NIST_SI,
        Energistics
    }
}
