/*
 * Keeps a bindable copy of the service's waypoints in step with the service's CollectionChanged
 * event, and edits the selection through one IWaypointViewModel: a WaypointViewModel for a single
 * waypoint, a MultiWaypointViewModel for several. Setting SelectedWaypoint or SelectedWaypoints
 * clears the other's field, so at most one of them is non-null. A waypoint made by Add keeps
 * Guid.Empty until SaveChanges gives it a new id and hands it to the service. Until then
 * HasChanges reports true, and Remove or RevertChanges discard it by selecting the list's last
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.Waypoints.Events;
using ElleVo.Waypoints.LocalizedResources;

namespace ElleVo.Waypoints.ViewModels
{
    /// <summary>
    /// Waypoint list editor: mirrors the service's waypoints, edits one waypoint or a
    /// multi-selection, and treats a waypoint with an empty Guid as new and not yet added to the
    /// service.
    /// </summary>
    public class WaypointsViewModel : SaveableScreen, IAddRemove
    {
        private IWaypointService waypointService;
        private Waypoint selectedWaypoint;
        private IEnumerable<Waypoint> selectedWaypoints;
        private IWaypointViewModel selectedWaypointVM;

        public WaypointsViewModel(IWaypointService waypointService)
            : base(DialogButtons.OkCancelApply)
        {
            this.waypointService = waypointService ?? throw new ArgumentNullException(nameof(waypointService));

            DisplayName = Strings.Waypoints;
            AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.Add | AddRemoveButtons.Remove, this);

            // BindableCollection copies the service's waypoints at this moment; later changes
            // reach it only through OnWaypointCollectionChanged.
            Waypoints = new BindableCollection<Waypoint>(waypointService.Waypoints);
            waypointService.CollectionChanged += OnWaypointCollectionChanged;
            SelectedWaypoint = Waypoints.FirstOrDefault();
        }

        public BindableCollection<Waypoint> Waypoints { get; }

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; }

        public Waypoint SelectedWaypoint
        {
            get { return selectedWaypoint; }
            set
            {
                if (value != selectedWaypoint)
                {
                    selectedWaypoint = value;
                    selectedWaypoints = null;
                    SelectedWaypointVM = selectedWaypoint != null ? new WaypointViewModel(selectedWaypoint, waypointService) : null;
                    NotifyOfPropertyChange(() => SelectedWaypoint);
                }
            }
        }

        public IEnumerable<Waypoint> SelectedWaypoints
        {
            get { return selectedWaypoints; }
            set
            {
                if (value != selectedWaypoints)
                {
                    selectedWaypoints = value;
                    selectedWaypoint = null;
                    if (selectedWaypoints != null)
                        SelectedWaypointVM = new MultiWaypointViewModel(selectedWaypoints, waypointService);
                    NotifyOfPropertyChange(() => SelectedWaypoints);
                }
            }
        }

        public IWaypointViewModel SelectedWaypointVM
        {
            get { return selectedWaypointVM; }
            set
            {
                if (value != selectedWaypointVM)
                {
                    selectedWaypointVM = value;
                    NotifyOfPropertyChange(() => SelectedWaypointVM);
                }
            }
        }

        public bool CanAdd()
        {
            return Security.IsUser;
        }

        public void Add()
        {
            // The empty Guid marks the waypoint as unsaved; HasChanges, SaveChanges, RevertChanges
            // and Remove all test for it.
            SelectedWaypoint = waypointService.CreateWaypoint(Guid.Empty);
        }

        public bool CanRemove()
        {
            return (SelectedWaypoint != null || SelectedWaypoints != null) && Security.IsSupervisor;
        }

        /// <summary>
        /// A saved waypoint or a multi-selection is removed through the service. The
        /// multi-selection is copied with ToList first, so the loop does not enumerate a sequence
        /// that the removals may change.
        /// </summary>
        public void Remove()
        {
            // An unsaved waypoint has nothing in the service to remove, so it is dropped by moving
            // the selection away.
            if (SelectedWaypoint != null && SelectedWaypoint.Id == Guid.Empty)
                SelectedWaypoint = Waypoints.LastOrDefault();
            else if (SelectedWaypoint != null)
                waypointService.Remove(SelectedWaypoint);
            else if (SelectedWaypoints != null)
                foreach (var waypoint in SelectedWaypoints.ToList())
                    waypointService.Remove(waypoint);
        }

        public void Import()
        {
            var waypoints = ImportWaypoints.ImportWaypointFiles(waypointService);
            if (waypoints == null)
                return;

            foreach (var waypoint in waypoints)
                waypointService.Add(waypoint);
            // OnWaypointCollectionChanged appends added waypoints, so the last entry is where an
            // added waypoint appears.
            SelectedWaypoint = Waypoints.LastOrDefault();
        }

        public void ArchiveWaypoints()
        {
            Archive.ArchiveWaypoints(waypointService.Waypoints.ToList());
        }

        public override bool HasChanges()
        {
            // An unsaved waypoint counts as a change even if untouched, so it is still saved.
            return selectedWaypointVM != null && (selectedWaypointVM.Waypoint?.Id == Guid.Empty || selectedWaypointVM.HasChanges());
        }

        public override void SaveChanges()
        {
            if (selectedWaypointVM == null)
                return;

            // The editor writes its values first, so the waypoint already holds them when the
            // service receives it below.
            selectedWaypointVM.SaveChanges();
            // A new Guid is given only once the editor saves; the service then lists it.
            if (selectedWaypointVM.Waypoint != null && selectedWaypointVM.Waypoint.Id == Guid.Empty)
            {
                selectedWaypointVM.Waypoint.Id = Guid.NewGuid();
                waypointService.Add(selectedWaypointVM.Waypoint);
            }
        }

        public override void RevertChanges()
        {
            if (selectedWaypointVM == null)
                return;

            // Reverting an unsaved waypoint discards it by selecting the last listed one; a saved
            // one has its edits undone.
            if (selectedWaypointVM.Waypoint?.Id == Guid.Empty)
                SelectedWaypoint = Waypoints.LastOrDefault();
            else
                selectedWaypointVM.RevertChanges();
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            // Unsubscribing only on close keeps the list in step while the screen is merely
            // deactivated, and stops the service's event from keeping this view model alive.
            if (close)
                waypointService.CollectionChanged -= OnWaypointCollectionChanged;
        }

        private void OnWaypointCollectionChanged(object sender, WaypointCollectionChangedEventArgs e)
        {
            // Modified events match neither branch and change nothing here.
            if (e is WaypointAddedEventArgs)
            {
                Waypoints.Add(e.Waypoint);
            }
            else if (e is WaypointRemovedEventArgs)
            {
                Waypoints.Remove(e.Waypoint);
                // Losing the selected waypoint moves the selection to the last entry, or to null
                // when the list is empty.
                if (e.Waypoint == selectedWaypoint)
                    SelectedWaypoint = Waypoints.LastOrDefault();
            }
        }
    }
}
