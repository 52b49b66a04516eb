/*
 * Turns a subsea structure into a guidance point. The factory just constructs the target. The
 * target copies the structure as its item and copies its position, converted to geographic
 * coordinates, and its elevation. It then follows the structure's Changed event, copying name,
 * position and elevation again and sending an update notification each time.
 */
using ElleVo.Guidance.Models;
using ElleVo.SubseaStructures.Models;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using System;
using ElleVo.Common.Interfaces;

namespace ElleVo.SubseaStructures.ViewModels
{
    static public class StructureGuidanceTargetFactory
    {
        static public StructureGuidanceTarget Create(Structure item)
        {
            return new StructureGuidanceTarget(item);
        }
    }

    public class StructureGuidanceTarget : GuidancePoint
    {
        Structure structure;

        public StructureGuidanceTarget(Structure structure)
            : base(structure)
        {
            Structure = structure;
        }

        protected Structure Structure
        {
            get
            {
                return structure;
            }
            set
            {
                // Setting the same structure again does nothing, which avoids a second
                // subscription; the old handler is detached before the new one is attached.
                if (structure != value)
                {
                    if (structure != null)
                        structure.Changed -= OnStructureChanged;

                    structure = value;

                    // A null value only detaches; the point keeps its last item, position and
                    // elevation.
                    if (structure != null)
                    {
                        Item = structure;
                        // Converts the projected position to geographic coordinates and casts the
                        // result to LazyGeographic2D.
                        Geographic2D = (LazyGeographic2D)structure.Projected2D.ToGeographic2D();
                        Elevation = structure.Elevation;

                        // Listeners are notified once, after item, position and elevation have all
                        // been set.
                        this.NotifyUpdated();

                        structure.Changed += OnStructureChanged;
                    }
                }
            }
        }

        protected virtual void OnStructureChanged(object sender, EventArgs e)
        {
            // Values are read from sender, not from the field; a sender that is not a Structure is
            // ignored.
            if (sender is Structure structure)
            {
                Name = structure.Name;
                Geographic2D = (LazyGeographic2D)structure.Projected2D.ToGeographic2D();
                Elevation = structure.Elevation;

                this.NotifyUpdated();
            }
        }
    }
}
