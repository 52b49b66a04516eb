/*
 * Edits a PipeTally through staged copies of its settings and a list of section view models, so
 * the model changes only when SaveChanges runs. The constructor wraps the tally's graphics and
 * creates an empty section list, then calls RevertChanges to load every staged value and section
 * from the model. SaveChanges writes back only the values that differ, syncs the model's section
 * list, recalculates the tally and then calls RevertChanges again to resynchronise. HasChanges
 * compares each staged value with the model, asks the graphics and section view models, and checks
 * the inserted and listChanged flags that the Insert, Add and Remove commands set. Section order
 * is carried to the model only after an insert, which makes saving and reverting replace the whole
 * list instead of diffing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Pipelines.Models;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Common.ViewModel;
using ElleVo.Common.Commands;
using ElleVo.Framework.ViewModels;
using ElleVo.NavViewCore.Routes;
using ElleVo.NavViewCore.Routes.ViewModels;
using Length = ElleVo.Common.Units.Length;
using System.Windows.Input;

namespace ElleVo.Pipelines.ViewModels
{
    public class PipeTallyViewModel : SaveableScreen, IAddRemove
    {
        /// <summary>
        /// The model being edited; the staged fields below mirror its properties and are written
        /// back to it only by SaveChanges.
        /// </summary>
        private PipeTally tally;
        private IPipelineService pipelineService;

        /// <summary>
        /// Staged values: they drift from the tally while the user edits and are reloaded from it
        /// by RevertChanges.
        /// </summary>
        private string name;
        private string description;
        private PipeTallySectionViewModel selectedSection;
        private PipeTallySectionViewModel referenceSection;
        private Pipeline associatedRoute;
        private DirectionOfRoute direction;
        private Length startStation;
        private Length startDepth;
        private Length targetStationGrid;
        private string targetNote;
        private Length expectedSectionLength;
        private Length sectionLengthTolerance;
        private Length maxCutBeforeWeld;
        private Length maxCutAfterWeld;
        private bool useMaxCuts;
        private TrueLengthMethod lengthMethod;

        private RelayCommand queryDepthCommand;

        /// <summary>
        /// Set by Insert. It means the view order may differ from the model, so SaveChanges and
        /// RevertChanges replace the whole section list instead of diffing it.
        /// </summary>
        private bool inserted;
        /// <summary>
        /// Set by Add and Remove and read only by HasChanges. The diffs in SaveChanges and
        /// RevertChanges find added or removed sections without needing it.
        /// </summary>
        private bool listChanged;

        public PipeTallyViewModel(PipeTally tally, IPipelineService pipelineService, DialogButtons buttons = DialogButtons.OkCancelApply)
            : base(buttons)
        {
            this.pipelineService = pipelineService;
            this.tally = tally;

            // GraphicsVM and Sections must exist before RevertChanges runs, because it reverts
            // GraphicsVM and fills Sections.
            GraphicsVM = new PipeTallyGraphicsViewModel(tally.Graphics);
            Sections = new AddRangeObservableCollection<PipeTallySectionViewModel>();
            AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.InsertAndRemove, this);

            // With inserted false and Sections empty, the add step of RevertChanges creates one
            // view model per tally section in model order and then picks the reference section.
            RevertChanges();
        }

        /// <summary>
        /// Gets the tally.
        /// </summary>
        public PipeTally Tally
        {
            get
            {
                return this.tally;
            }
        }

        /// <summary>
        /// Gets the sections.
        /// </summary>
        public AddRangeObservableCollection<PipeTallySectionViewModel> Sections { get; set; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name 
        {
            get { return this.name; }
            // Only the staged field changes here; the tally's Name is written in SaveChanges, and
            // HasChanges compares the two.
            set
            {
                this.name = value;
                NotifyOfPropertyChange("Name");
            }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public string Description 
        {
            get { return this.description; }
            set
            {
                this.description = value;
                NotifyOfPropertyChange("Description");
            }
        }

        /// <summary>
        /// Gets or sets the selected section.
        /// </summary>
        public PipeTallySectionViewModel SelectedSection 
        {
            get { return this.selectedSection; }
            set
            {
                this.selectedSection = value;
                NotifyOfPropertyChange("SelectedSection");
            }
        }

        /// <summary>
        /// Staged choice of the tally's reference section. SaveChanges writes its Section to the
        /// model only when it is not null.
        /// </summary>
        public PipeTallySectionViewModel ReferenceSection
        {
            get { return this.referenceSection; }
            set
            {
                this.referenceSection = value;
                NotifyOfPropertyChange("ReferenceSection");
            }
        }

        #region Props

        public IEnumerable<Pipeline> Pipelines
        {
            get
            {
                // Gives null when no service was passed to the constructor.
                return this.pipelineService?.Pipelines;
            }
        }

        public Pipeline AssociatedRoute
        {
            get { return this.associatedRoute; }
            set
            {
                this.associatedRoute = value;
                NotifyOfPropertyChange("AssociatedRoute");
                // LengthMethodOptions depends on the route's profile, so the view is told to
                // re-read it whenever the route changes.
                NotifyOfPropertyChange("LengthMethodOptions");
                if (value != null)
                {
                    // If the current method is not offered for the new route, the first option is
                    // taken, and that is always Ellipsoidal; e.g. Spatial with a route whose
                    // RouteProfile is null becomes Ellipsoidal. A null route leaves the method
                    // unchanged.
                    if (!LengthMethodOptions.Select(s => s.Item1).Contains(this.LengthMethod))
                    {
                        this.LengthMethod = LengthMethodOptions.FirstOrDefault().Item1;
                    }
                }
            }
        }

        public DirectionOfRoute Direction
        {
            get { return this.direction; }
            set
            {
                this.direction = value;
                NotifyOfPropertyChange("Direction");
            }
        }

        /// <summary>
        /// Each pair holds an enum value and its display text; the sequence is produced anew on
        /// every enumeration.
        /// </summary>
        public IEnumerable<Tuple<DirectionOfRoute, string>> DirectionOptions
        {
            get
            {
                yield return Tuple.Create(DirectionOfRoute.Forward, "Forward");
                yield return Tuple.Create(DirectionOfRoute.Reverse, "Reverse");
            }
        }

        public Length StartStation
        {
            get { return this.startStation; }
            set
            {
                startStation = value;
                NotifyOfPropertyChange("StartStation");
            }
        }

        public Length StartDepth
        {
            get { return this.startDepth; }
            set
            {
                this.startDepth = value;
                NotifyOfPropertyChange("StartDepth");
            }
        }

        public Length TargetStationGrid
        {
            get { return this.targetStationGrid; }
            set
            {
                this.targetStationGrid = value;
                NotifyOfPropertyChange("TargetStationGrid");
            }
        }

        public string TargetNote
        {
            get { return this.targetNote; }
            set
            {
                this.targetNote = value;
                NotifyOfPropertyChange("TargetNote");
            }
        }

        public Length ExpectedSectionLength
        {
            get { return this.expectedSectionLength; }
            set
            {
                expectedSectionLength = value;
                NotifyOfPropertyChange("ExpectedSectionLength");
            }
        }

        public Length SectionLengthTolerance
        {
            get { return this.sectionLengthTolerance; }
            set
            {
                sectionLengthTolerance = value;
                NotifyOfPropertyChange("SectionLengthTolerance");
            }
        }

        public Length MaxCutBeforeWeld
        {
            get { return this.maxCutBeforeWeld; }
            set
            {
                maxCutBeforeWeld = value;
                NotifyOfPropertyChange("MaxCutBeforeWeld");
            }
        }

        public Length MaxCutAfterWeld
        {
            get { return this.maxCutAfterWeld; }
            set
            {
                maxCutAfterWeld = value;
                NotifyOfPropertyChange("MaxCutAfterWeld");
            }
        }

        public bool UseMaxCuts
        {
            get { return this.useMaxCuts; }
            set
            {
                useMaxCuts = value;
                NotifyOfPropertyChange("UseMaxCuts");
            }
        }

        /// <summary>
        /// Ellipsoidal is always offered. Spatial is offered only when the associated route has a
        /// RouteProfile, which AssociatedRoute's setter relies on when it validates LengthMethod.
        /// </summary>
        public IEnumerable<Tuple<TrueLengthMethod, string>> LengthMethodOptions
        {
            get
            {
                yield return Tuple.Create(TrueLengthMethod.Ellipsoidal, "Ellipsoidal");
                if (this.AssociatedRoute != null && this.AssociatedRoute.RouteProfile != null)
                {
                    yield return Tuple.Create(TrueLengthMethod.Spatial, "Spatial");
                }
            }
        }

        public TrueLengthMethod LengthMethod
        {
            get { return this.lengthMethod; }
            set
            {
                lengthMethod = value;
                NotifyOfPropertyChange("LengthMethod");
            }
        }

        public PipeTallyGraphicsViewModel GraphicsVM { get; private set; }

        #endregion

        #region Query Depth Command

        public ICommand QueryDepthCommand
        {
            get
            {
                // Created on first access and then reused, so every binding gets the same command
                // instance.
                if (queryDepthCommand == null)
                {
                    queryDepthCommand = new RelayCommand(param => this.QueryDepth(), param => this.CanQueryDepth());
                }
                return queryDepthCommand;
            }
        }

        private void QueryDepth()
        {
            // Fills only the staged StartDepth from the tally's line at the staged StartStation;
            // the model's StartDepth changes when the dialog is saved.
            this.StartDepth = tally.QueryDepthOnLine(StartStation);
        }

        public bool CanQueryDepth()
        {
            // The command is enabled only while the staged start station holds a valid length.
            return StartStation.IsValid;
        }

        #endregion

        /// <summary>
        /// Checks for changes to this object.
        /// </summary>
        /// <returns>True if changes were made.</returns>
        public override bool HasChanges()
        {
            // Checks in turn the staged values, the graphics view model, a missing reference
            // section, each section view model, the list flags and lastly the reference section;
            // the first difference found returns true.
            if (name != tally.Name) return true;
            if (description != tally.Description) return true;

            if (GraphicsVM.HasChanges()) return true;

            if (this.AssociatedRoute != this.tally.AssociatedRoute) return true;
            if (this.TargetNote != this.tally.TargetNote) return true;
            if (this.TargetStationGrid != this.tally.TargetStationGrid) return true;
            if (this.StartDepth != this.tally.StartDepth) return true;
            if (this.StartStation != this.tally.StartStation) return true;
            if (this.ExpectedSectionLength != this.tally.ExpectedSectionLength) return true;
            if (this.SectionLengthTolerance != this.tally.SectionLengthTolerance) return true;
            if (this.MaxCutAfterWeld != this.tally.MaxCutAfterWeld) return true;
            if (this.MaxCutBeforeWeld != this.tally.MaxCutBeforeWeld) return true;
            if (this.LengthMethod != this.tally.LengthMethod) return true;
            if (this.UseMaxCuts != this.tally.UseMaxCuts) return true;
            if (this.Direction != this.tally.RouteDirection) return true;

            // RevertChanges leaves ReferenceSection null when no listed section matches the
            // tally's reference section, and in that state this method returns true.
            if (ReferenceSection == null) return true;

            foreach (var sectionVM in this.Sections)
            {
                if (sectionVM.HasChanges()) return true;
            }

            // Section additions, removals and inserts are seen only through these flags, because
            // the section view models report just their own edits.
            if (inserted) return true;
            if (listChanged) return true;

            if (ReferenceSection == null || ReferenceSection.Section != tally.ReferenceSection) return true;

            return false;
        }

        /// <summary>
        /// Saves the changes made to this view model.
        /// </summary>
        public override void SaveChanges()
        {
            // Graphics are saved first, without a change check at this level.
            GraphicsVM.SaveChanges();

            // Each property is written only when it differs, so unchanged values are never
            // reassigned on the model.
            if (name != tally.Name)
            {
                tally.Name = name;
            }

            if (description != tally.Description)
            {
                tally.Description = description;
            }

            if (this.AssociatedRoute != this.tally.AssociatedRoute)
            {
                this.tally.AssociatedRoute = this.AssociatedRoute;
            }

            if (this.TargetNote != this.tally.TargetNote)
            {
                this.tally.TargetNote = this.TargetNote;
            }

            if (this.TargetStationGrid != this.tally.TargetStationGrid)
            {
                this.tally.TargetStationGrid = this.TargetStationGrid;
            }

            if (this.StartDepth != this.tally.StartDepth)
            {
                this.tally.StartDepth = this.StartDepth;
            }

            if (this.StartStation != this.tally.StartStation)
            {
                this.tally.StartStation = this.StartStation;
            }

            if (this.ExpectedSectionLength != this.tally.ExpectedSectionLength)
            {
                this.tally.ExpectedSectionLength = this.ExpectedSectionLength;
            }

            if (this.SectionLengthTolerance != this.tally.SectionLengthTolerance)
            {
                this.tally.SectionLengthTolerance = this.SectionLengthTolerance;
            }

            if (this.MaxCutAfterWeld != this.tally.MaxCutAfterWeld)
            {
                this.tally.MaxCutAfterWeld = this.MaxCutAfterWeld;
            }

            if (this.MaxCutBeforeWeld != this.tally.MaxCutBeforeWeld)
            {
                this.tally.MaxCutBeforeWeld = this.MaxCutBeforeWeld;
            }

            if (this.Direction != this.tally.RouteDirection)
            {
                this.tally.RouteDirection = this.Direction;
            }

            if (this.LengthMethod != this.tally.LengthMethod)
            {
                this.tally.LengthMethod = this.LengthMethod;
            }

            if (this.UseMaxCuts != this.tally.UseMaxCuts)
            {
                this.tally.UseMaxCuts = this.UseMaxCuts;
            }

            // Section view models write their own edits into their sections before the list itself
            // is synchronised.
            foreach (var sectionVM in this.Sections)
            {
                if (sectionVM.HasChanges())
                {
                    sectionVM.SaveChanges();
                }
            }

            // After an insert the model list is replaced in view order, e.g. view [A, N, B] over
            // model [A, B] gives model [A, N, B], where the diff below would give [A, B, N].
            if (inserted)
            {
                tally.Sections.Clear();
                tally.Sections.AddRange(Sections.Select(s => s.Section));

                inserted = false;
                listChanged = false;
            }
            else
            {
                // Without an insert, new sections are appended to the model's end and sections
                // missing from the view are removed. Except yields distinct items, so a section
                // listed twice is added once.
                var toAdd = Sections.Select(s => s.Section).Except(tally.Sections).ToArray();
                tally.Sections.AddRange(toAdd);

                var toRemove = tally.Sections.Except(Sections.Select(s => s.Section)).ToArray();
                foreach (var item in toRemove)
                {
                    tally.Sections.Remove(item);
                }

                listChanged = false;
            }

            // A null staged reference section leaves the model's reference section as it was.
            if (ReferenceSection != null && ReferenceSection.Section != tally.ReferenceSection)
            {
                tally.ReferenceSection = ReferenceSection.Section;
            }

            // Recalculation and the config notification run after all writes, so they see the
            // final settings and section list.
            tally.CalculateSections();
            tally.NotifyConfigChanged();

            // Re-reads the staged values from the model so the view shows the saved state, and
            // clears listChanged.
            RevertChanges();
        }

        /// <summary>
        /// Revert changes to this view model.
        /// </summary>
        public override void RevertChanges()
        {
            // Graphics are reverted first, before any staged values are reloaded.
            GraphicsVM.RevertChanges();

            // The route goes through its setter, which can replace an unsupported LengthMethod;
            // the model's own LengthMethod is restored below, so it wins over that fallback.
            if (this.AssociatedRoute != this.tally.AssociatedRoute)
            {
                this.AssociatedRoute = this.tally.AssociatedRoute;
            }

            // Name and Description are set on the fields directly, so no change notification is
            // raised for them.
            this.name = tally.Name;
            this.description = tally.Description;
            this.TargetNote = this.tally.TargetNote;
            this.TargetStationGrid = this.tally.TargetStationGrid;
            this.StartDepth = this.tally.StartDepth;
            this.StartStation = this.tally.StartStation;
            // These two are restored before the section list is rebuilt, because each new section
            // view model is built with them.
            this.ExpectedSectionLength = this.tally.ExpectedSectionLength;
            this.SectionLengthTolerance = this.tally.SectionLengthTolerance;
            this.MaxCutAfterWeld = this.tally.MaxCutAfterWeld;
            this.MaxCutBeforeWeld = this.tally.MaxCutBeforeWeld;
            if (this.Direction != this.tally.RouteDirection)
            {
                this.Direction = this.tally.RouteDirection;
            }

            if (this.LengthMethod != this.tally.LengthMethod)
            {
                this.LengthMethod = this.tally.LengthMethod;
            }

            if (this.UseMaxCuts != this.tally.UseMaxCuts)
            {
                this.UseMaxCuts = this.tally.UseMaxCuts;
            }

            // Each existing section view model discards its own edits before the list is
            // synchronised.
            foreach (var sectionVM in this.Sections)
            {
                sectionVM.RevertChanges();
            }

            // After an insert the view order can differ from the model, so the list is rebuilt
            // from scratch instead of diffed. The flag is cleared once the list matches the model
            // again.
            if (inserted)
            {
                Sections.Clear();
                // Builds one view model per tally section in model order, using the expected
                // length and tolerance restored above.
                Sections.AddRange(tally.Sections.Select(s => new PipeTallySectionViewModel(s, ExpectedSectionLength, SectionLengthTolerance)));
                inserted = false;
            }

            // Drops view models whose section is not in the tally, e.g. ones made by Add or Insert
            // since the last save.
            var toRemove = Sections.Select(s => s.Section).Except(tally.Sections).ToArray();
            foreach (var item in toRemove)
            {
                var section = Sections.FirstOrDefault(s => s.Section == item);

                if (section != null) Sections.Remove(section);
            }

            // Tally sections without a view model, such as ones taken out by Remove, are appended
            // at the end of the list.
            var toAdd = tally.Sections.Except(Sections.Select(s => s.Section)).ToArray();
            foreach (var item in toAdd)
            {
                Sections.Add(new PipeTallySectionViewModel(item, ExpectedSectionLength, SectionLengthTolerance));
            }

            // The reference is re-picked by matching the model's section; if none matches, it
            // becomes null.
            if (ReferenceSection == null || ReferenceSection.Section != tally.ReferenceSection)
            {
                this.ReferenceSection = Sections.FirstOrDefault(s => s.Section == tally.ReferenceSection);
            }

            listChanged = false;
        }

        #region Insert Command

        private RelayCommand insertCommand;

        public ICommand InsertCommand
        {
            get
            {
                if (insertCommand == null)
                {
                    insertCommand = new RelayCommand(param => this.Insert(), param => this.CanInsert());
                }
                return insertCommand;
            }
        }

        private void Insert()
        {
            // The new section goes at the selected section's index, e.g. with the selection at
            // index 2 the new one takes index 2 and the selected one moves to 3.
            var index = Sections.IndexOf(SelectedSection);
            // The new section is created for this tally but joins the model's list only on save.
            var sectionVM = new PipeTallySectionViewModel(new PipeTallySection(tally), ExpectedSectionLength, SectionLengthTolerance);
            this.Sections.Insert(index, sectionVM);
            // Marks the list order as different from the model so SaveChanges replaces the list
            // instead of appending.
            inserted = true;
            this.SelectedSection = sectionVM;
        }

        public bool CanInsert()
        {
            return this.SelectedSection != null;
        }
        #endregion

        #region IAddRemove

        public bool CanRemove()
        {
            return this.selectedSection != null;
        }

        public void Remove()
        {
            // After removal the item that moved into the same index is selected, e.g. removing
            // index 1 of 3 selects the item formerly at index 2. Removing the last item makes no
            // new selection.
            var index = Sections.IndexOf(this.SelectedSection);
            this.Sections.Remove(selectedSection);

            if (Sections.Count > index)
            {
                this.SelectedSection = Sections.ElementAt(index);
            }

            listChanged = true;
        }

        public bool CanAdd()
        {
            // Adding is enabled only while a section is selected, the same rule as Insert and
            // Remove.
            return this.selectedSection != null;
        }

        public void Add()
        {
            // Appends at the end, which the diff in SaveChanges reproduces in the model without
            // needing the inserted flag.
            this.Sections.Add(new PipeTallySectionViewModel(new PipeTallySection(tally), ExpectedSectionLength, SectionLengthTolerance));
            this.SelectedSection = Sections.Last();
            listChanged = true;
        }

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; set; }
        #endregion
    }
}
