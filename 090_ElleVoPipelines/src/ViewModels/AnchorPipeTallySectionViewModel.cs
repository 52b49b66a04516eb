/*
 * A dialog model for anchoring a pipe tally section's end weld to a fixed geographic position and
 * elevation. The user picks a tally first. Selecting a tally sets Sections to that tally's
 * sections, which selects the first section, which fills CurrentStation. The tally also converts
 * the position into NewStation, the new point's station along that tally. On save, the chosen
 * section takes the position as its anchored location and the inverted elevation as its depth. The
 * tally then recalculates its sections and raises a configuration change.
 */
using ElleVo.Common.Units;
using ElleVo.Framework;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Coordinate = ElleVo.Common.Coordinates.Geographic2D;
using ElleVo.Pipelines.Models;
using static ElleVo.Geodetics.Extensions.CoordinateExtensions;

namespace ElleVo.Pipelines.ViewModels
{
    public class AnchorPipeTallySectionViewModel : SaveableWindow
    {
        /// <summary>
        /// These fields are set once in the constructor. On save, the position and elevation are
        /// written onto whichever section is selected.
        /// </summary>
        private IPipeTallyService service;
        private Coordinate geographic2D;
        private Length stationOfNewPoint;
        private Length elevation;

        public AnchorPipeTallySectionViewModel(
            IPipeTallyService service,
            Coordinate position,
            Length elevation) 
            : base(
                DialogButtons.OkCancel)
        {
            DisplayName = "Select Weld";

            this.service = service;
            this.geographic2D = position;
            this.elevation = elevation;
        }

        public IEnumerable<PipeTally> Tallies => service.PipeTallies;

        private PipeTally selectedTally;

        public PipeTally SelectedTally
        {
            get => selectedTally;

            set
            {
                selectedTally = value;

                if (value != null)
                {
                    Sections = value.Sections;
                    // The position is projected first, because GetStation takes a projected
                    // coordinate. The getter here already returns value, since the field was set
                    // just above.
                    stationOfNewPoint = SelectedTally.GetStation(geographic2D.ToProjected2D());
                    NewStation = Station.Format(stationOfNewPoint);
                }
                else
                    Sections = null;

                NotifyOfPropertyChange(nameof(SelectedTally));
                NotifyOfPropertyChange(nameof(IsTallySelected));
            }
        }

        public bool IsTallySelected => selectedTally != null;

        private IEnumerable<PipeTallySection> sections;

        public IEnumerable<PipeTallySection> Sections
        {
            get => sections;

            set
            {
                sections = value;

                // An empty section list gives a null selection through FirstOrDefault, so
                // CurrentStation shows "--".
                if (value != null)
                    SelectedSection = sections.FirstOrDefault();
                else
                    SelectedSection = null;

                NotifyOfPropertyChange(nameof(Sections));
            }
        }

        private PipeTallySection selectedSection;

        public PipeTallySection SelectedSection
        {
            get => selectedSection;

            set
            {
                selectedSection = value;

                if (selectedSection != null)
                    CurrentStation = Station.Format(selectedSection.StationOnLine);
                else
                    CurrentStation = "--";

                NotifyOfPropertyChange(nameof(SelectedSection));
            }
        }

        private string currentStation;

        public string CurrentStation
        {
            get => currentStation;

            set
            {
                currentStation = value;
                NotifyOfPropertyChange(nameof(CurrentStation));
            }
        }

        private string newStation;

        public string NewStation
        {
            get => newStation;

            set
            {
                newStation = value;
                NotifyOfPropertyChange(nameof(NewStation));
            }
        }

        public override bool HasChanges()
        {
            // Returns true only when a section is chosen and its anchored location is not already
            // this position.
            return selectedSection != null && selectedSection.EndWeldAnchoredLocation != geographic2D;
        }

        public override void SaveChanges()
        {
            if (selectedTally != null && selectedSection != null)
            {
                selectedSection.EndWeldAnchoredLocation = geographic2D;
                // Depth receives elevation.Inverse(), not the elevation itself.
                selectedSection.Depth = elevation.Inverse();

                // Sections are recalculated before the change notification, so listeners see the
                // updated sections.
                selectedTally.CalculateSections();
                selectedTally.NotifyConfigChanged();
            }
        }

        public override void RevertChanges()
        {
            // This clears the field directly, so no property notification is raised. After this,
            // HasChanges returns false and SaveChanges writes nothing.
            selectedSection = null;
        }
    }
}
