/*
 * Wraps a waypoint's text graphics for editing: a symbol configuration view model is built over
 * the graphics' SymbolConfig, edits go through it, and saving pushes them back and then tells the
 * graphics it changed.
 */
using ElleVo.Common.ViewModel;
using ElleVo.Maps.ViewModels;
using System;

namespace ElleVo.Waypoints.ViewModels
{
    public class WaypointTextGraphicsViewModel : BindableObject
    {
        private Graphics waypointTextGraphics;

        public WaypointTextGraphicsViewModel(Graphics waypointTextGraphics)
        {
            // The setter below dereferences the graphics, so a null argument is rejected here.
            if (waypointTextGraphics == null) throw new ArgumentNullException();
            WaypointTextGraphics = waypointTextGraphics;
        }

        public Graphics WaypointTextGraphics
        {
            get => waypointTextGraphics;
            // A new SymbolViewModel is created only when a different Graphics instance is
            // assigned; assigning the same one keeps any pending edits.
            protected set
            {
                if (waypointTextGraphics != value)
                {
                    waypointTextGraphics = value;
                    SymbolViewModel = new SymbolTextEntityConfigViewModel(waypointTextGraphics.SymbolConfig);
                }
            }
        }
        public SymbolTextEntityConfigViewModel SymbolViewModel { get; private set; }

        public bool HasChanges()
        {
            return SymbolViewModel.HasChanges();
        }

        public void SaveChanges()
        {
            if (HasChanges())
            {
                SymbolViewModel.SaveChanges();
                // Raised only after the symbol edits are saved, and only when there were changes,
                // so observers are not notified on a no-op save.
                WaypointTextGraphics.NotifyChanged();
            }
        }

        public void RevertChanges()
        {
            SymbolViewModel.RevertChanges();
        }

    }
}
