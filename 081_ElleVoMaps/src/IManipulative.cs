/*
 * Receives a manipulation begun from a handle, supplies the point to rotate about, and applies
 * translation and rotation.
 */
using System.Windows;

namespace ElleVo.Maps
{
    public interface IManipulative
    {
        void OnManipulationStarting(IHandle handle);
        void OnManipulationCompleted();

        Point GetCenterOfRotation();

        void Translate(double x, double y);
        void Rotate(double angle);
    }
}
