/*
 * Describes a map handle: its projected position, its visual, the manipulation gestures it
 * accepts, and calls to remove it, insert before or after it, and translate or rotate it.
 */
using System.Windows.Input;
using System.Windows.Media;
using ElleVo.Common.Coordinates;

namespace ElleVo.Maps
{
    public interface IHandle
    {
        Projected2D Projected2D { get; }
        Visual Visual { get; }
        ManipulationModes SupportedGestures { get; set; }

        void Remove();
        void InsertBefore();
        void InsertAfter();

        void OnManipulationStarting();
        void OnManipulationCompleted();

        void Translate(double offsetX, double offsetY);
        void Rotate(double angle);
    }
}
