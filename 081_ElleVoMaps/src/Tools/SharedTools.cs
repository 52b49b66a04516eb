/*
 * A MEF-exported registry of shared rulers and radii. The Add methods append and raise the
 * matching Added event. The Remove methods raise Removed only when the item was actually in the
 * list, so removing an absent item is silent. The read-only views wrap the private lists and show
 * every change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace ElleVo.Maps.Tools
{
    [Export]
    internal class SharedTools
    {
        private readonly List<SharedRuler> rulers;
        private readonly List<SharedRadius> radii;

        public SharedTools()
        {
            rulers = new List<SharedRuler>();
            Rulers = rulers.AsReadOnly();

            radii = new List<SharedRadius>();
            Radii = radii.AsReadOnly();
        }

        public event EventHandler<SharedRulerEventArgs> RulerAdded;

        public event EventHandler<SharedRulerEventArgs> RulerRemoved;

        public void AddRuler(SharedRuler ruler)
        {
            rulers.Add(ruler);

            // The ruler converts implicitly to SharedRulerEventArgs. Duplicates are not checked,
            // so adding the same ruler twice lists it twice and raises RulerAdded twice.
            RulerAdded?.Invoke(this, ruler);
        }

        public void RemoveRuler(SharedRuler ruler)
        {
            // List.Remove drops only the first match and returns false when absent, so a repeated
            // removal raises nothing.
            if (rulers.Remove(ruler))
                RulerRemoved?.Invoke(this, ruler);
        }

        public IReadOnlyCollection<SharedRuler> Rulers
        {
            get;
        }

        public event EventHandler<SharedRadiusEventArgs> RadiusAdded;

        public event EventHandler<SharedRadiusEventArgs> RadiusRemoved;

        public void AddRadius(SharedRadius radius)
        {
            radii.Add(radius);

            // Relies on a conversion from SharedRadius to SharedRadiusEventArgs, and allows
            // duplicates just as AddRuler does.
            RadiusAdded?.Invoke(this, radius);
        }

        public void RemoveRadius(SharedRadius radius)
        {
            if (radii.Remove(radius))
                RadiusRemoved?.Invoke(this, radius);
        }

        public IReadOnlyCollection<SharedRadius> Radii
        {
            get;
        }
    }
}
