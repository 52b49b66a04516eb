/*
 * Contract for converting a CAD entity between two integer-coded CRSs.
 */
using ElleVo.Common.Cad;

namespace ElleVo.NavViewCore.Cad.Transform {
    public interface ICadCoordinateTransform {
        int SourceCrs { get; }
        int TargetCrs { get; }

        AutoCadEntity Transform(AutoCadEntity item);
    }
}
