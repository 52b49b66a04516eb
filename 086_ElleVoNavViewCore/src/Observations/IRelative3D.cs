/*
 * Coded relative position as X, Y and Z lengths with an accuracy.
 */
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations {
    public interface IRelative3D {
        string Code { get; }
        Length XValue { get; }
        Length YValue { get; }
        Length ZValue { get; }
        Length Accuracy { get; }
    }
}
