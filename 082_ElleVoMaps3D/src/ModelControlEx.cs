/*
 * Places a 3D model from a rotation and a projected position, then reports how far its geocentric
 * point moved. Both UpdateTransformation overloads convert the position to a geocentric point and
 * map it through ModelHelper.Transform for the owning layer. The mapped point becomes the matrix
 * translation. LookAt keeps the previous geocentric point between calls, so the first call raises
 * no event.
 */
using System;
using System.Windows.Media.Media3D;

using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Geodetics.Extensions;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Maps3D.Lib3D.Models;
using ElleVo.Maps3D.Models;
using HelixToolkit.Wpf;

namespace ElleVo.Maps3D;

public class ModelControlEx : ModelControl
{
    private readonly LayerControl layer;

    public ModelControlEx(LayerControl layer, string name, ModelLevels modelLevels) : base(name, modelLevels, layer.Map3D) =>
        this.layer = layer;

    /// <summary>
    /// Puts the 3x3 rotation in the upper-left block and the three translation values in the
    /// offsets.
    /// </summary>
    private static Matrix3D ToMatrix3D(double[,] matrix33, double[] translation)
        => new Matrix3D
        {
            M11 = matrix33[0, 0],
            M12 = matrix33[0, 1],
            M13 = matrix33[0, 2],
            M21 = matrix33[1, 0],
            M22 = matrix33[1, 1],
            M23 = matrix33[1, 2],
            M31 = matrix33[2, 0],
            M32 = matrix33[2, 1],
            M33 = matrix33[2, 2],
            OffsetX = translation[0],
            OffsetY = translation[1],
            OffsetZ = translation[2],
        };

    public void UpdateTransformation(double[,] matrix33, Projected3D position)
    {
        if (matrix33 is null)
        {
            // A null matrix leaves Transform, LookAt and Projected2D unchanged.
            return;
        }

        var geocentric = position.ToPoint3D();
        var point3D = ModelHelper.Transform(layer, geocentric);
        Transform = new MatrixTransform3D(ToMatrix3D(matrix33, [point3D.X, point3D.Y, point3D.Z]));

        // Movement is the new point minus the old one: previous (1,2,3) and new (4,2,3) give
        // (3,0,0).
        var v = LookAt is null ? (Vector3D?)null : geocentric - LookAt.Value;
        LookAt = geocentric;
        Projected2D = position.Projected2D;

        if (v is not null && !v.Value.IsUndefined())
        {
            NotifyPositionChanged(v.Value);
        }
    }

    public void UpdateTransformation(Matrix3D rotation3D, Projected3D position)
    {
        var geocentric = position.ToPoint3D();
        var point3D = ModelHelper.Transform(layer, geocentric);
        // Matrix3D is a struct, so these offsets change only this copy, not the caller's matrix.
        rotation3D.OffsetX = point3D.X;
        rotation3D.OffsetY = point3D.Y;
        rotation3D.OffsetZ = point3D.Z;
        Transform = new MatrixTransform3D(rotation3D);

        var v = LookAt is null ? (Vector3D?)null : geocentric - LookAt.Value;
        LookAt = geocentric;
        Projected2D = position.Projected2D;

        if (v is not null && !v.Value.IsUndefined())
        {
            NotifyPositionChanged(v.Value);
        }
    }

    public event EventHandler<EventArgs<Vector3D>>? PositionUpdated;

    private void NotifyPositionChanged(Vector3D vector)
    {
        // Exceptions thrown by subscribers are caught and dropped here.
        try
        {
            PositionUpdated?.Invoke(this, vector);
        }
        catch
        {
        }
    }
}
