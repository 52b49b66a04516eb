/*
 * Edits an InterpolatedRigidBodyCalc in a tabbed dialog, read-only for non-administrators. The
 * InterpolatedBodyStateCalc setter copies the name, update rate and observed-velocity flag into
 * local buffers and builds one sub-editor per data provider, plus a USBL editor when the
 * calculation reports a USBL hydrophone and holds USBL calculations. The view binds to the
 * buffers, the tab-selection flags and the sub-editors. HasChanges compares the buffers with the
 * model and asks each sub-editor for CanSave, SaveChanges writes buffers and sub-editors back and
 * then raises the model's config change, and RevertChanges copies model values back into the
 * buffers. The HasUsbl toggle is the exception, since it changes the model at once.
 */
using System.Linq;
using System.Windows;
using ElleVo.Calculations.Models;
using ElleVo.Common;
using ElleVo.Framework;
using ElleVo.Common.Extensions;
using MessageBox = ElleVo.Framework.MessageBox;
using MessageBoxButton = ElleVo.Framework.MessageBoxButton;
using MessageBoxImage = ElleVo.Framework.MessageBoxImage;
using MessageBoxResult = ElleVo.Framework.MessageBoxResult;

namespace ElleVo.Calculations.ViewModels
{
    public class EditInterpolatedBodyStateCalcViewModel : SaveableScreen
    {
        #region Fields

        /// <summary>
        /// The model being edited; every buffer below is loaded from it and compared against it.
        /// </summary>
        private InterpolatedRigidBodyCalc interpolatedBodyStateCalc;

        /// <summary>
        /// Set from the current user's administrator status, and handed to each sub-editor when
        /// that editor is built.
        /// </summary>
        private bool isReadOnly;

        /// <summary>
        /// Edit buffers for the model's name and update rate; the model only receives them in
        /// SaveChanges.
        /// </summary>
        private string name;
        private double updateRate;

        /// <summary>
        /// Buffer for the model's UseObservedVelocity flag, written back in SaveChanges only when
        /// it differs.
        /// </summary>
        private bool useObservedVelocity;

        // Determine which tab is selected.
        private bool geo2DTabIsSelected;
        /// <summary>
        /// When none of the Geo 2D, elevation, heading, pitch/roll or USBL flags is set, loading
        /// and RevertChanges select Geo 2D.
        /// </summary>
        private bool velHorTabIsSelected;
        private bool elevTabIsSelected;
        private bool hdgTabIsSelected;
        private bool prTabIsSelected;
        private bool usblTabSelected;

        /// <summary>
        /// Null whenever the calculation has no USBL hydrophone; HasUsbl and UsblTabVisibility both
        /// depend on that.
        /// </summary>
        private EditUsblCalculationsViewModel editUsblCalculationsViewModel;

        #endregion

        /// <summary>
        /// All loading happens in the InterpolatedBodyStateCalc setter, so the constructor only
        /// hands the model to it.
        /// </summary>
        public EditInterpolatedBodyStateCalcViewModel(InterpolatedRigidBodyCalc interpolatedBodyStateCalc, DialogButtons buttons) : base(buttons)
        {
            InterpolatedBodyStateCalc = interpolatedBodyStateCalc;
        }

        public InterpolatedRigidBodyCalc InterpolatedBodyStateCalc
        {
            get { return interpolatedBodyStateCalc; }
            // Replacing the model reloads every buffer and replaces the old sub-editors with new
            // ones built over the new model's providers.
            protected set
            {
                interpolatedBodyStateCalc = value;
                // Must run before the sub-editors are built, because each one copies isReadOnly
                // once at construction and the IsReadOnly setter does not pass later changes on to
                // them.
                IsReadOnly = !Security.IsAdministrator;    
                
                Name = interpolatedBodyStateCalc.Name;
                UpdateRate = interpolatedBodyStateCalc.UpdateRate;
                UseObservedVelocity = interpolatedBodyStateCalc.UseObservedVelocity;
                
                EditGeographic2DProviderViewModel = new EditGeographic2DProviderViewModel(interpolatedBodyStateCalc.Geographic2DDataProvider) { IsReadOnly = isReadOnly };
                // The velocity and elevation editors also receive the calculation itself; the
                // geographic, heading and pitch/roll editors get only their provider.
                EditVelocityHorizontalProviderViewModel = new EditVelocityHorizontalProviderViewModel(interpolatedBodyStateCalc.VelocityHorizontalDataProvider, interpolatedBodyStateCalc) { IsReadOnly = isReadOnly };
                EditElevationProviderViewModel = new EditElevationProviderViewModel(interpolatedBodyStateCalc.ElevationDataProvider, interpolatedBodyStateCalc) { IsReadOnly = isReadOnly };
                EditHeadingProviderViewModel = new EditHeadingProviderViewModel(interpolatedBodyStateCalc.HeadingDataProvider) { IsReadOnly = isReadOnly };
                EditPitchRollProviderViewModel = new EditPitchRollProviderViewModel(interpolatedBodyStateCalc.PitchRollDataProvider) { IsReadOnly = isReadOnly };

                // A USBL editor exists only when the model both holds a USBL calculation list and
                // reports a hydrophone; otherwise the field is cleared, so HasUsbl reads false.
                if (interpolatedBodyStateCalc.UsblCalculations != null && interpolatedBodyStateCalc.HasUsblHydrophone) EditUsblCalculationsViewModel = new EditUsblCalculationsViewModel(interpolatedBodyStateCalc.UsblCalculations, interpolatedBodyStateCalc.UsblDataProvider, interpolatedBodyStateCalc);
                else EditUsblCalculationsViewModel = null;
                // Keeps the selection consistent with the tabs shown: a hidden USBL tab cannot
                // stay selected, and with no listed flag set Geo 2D is chosen, which is what
                // happens on first load when all flags start false.
                if (!HasUsbl && UsblTabIsSelected) UsblTabIsSelected = false;
                if (!Geo2DTabIsSelected && !ElevTabIsSelected && !HdgTabIsSelected && !PRTabIsSelected && !UsblTabIsSelected)
                    Geo2DTabIsSelected = true;
            }
        }

        /// <summary>
        /// Change-guarded, and also raises IsEnabled because that property is just its negation.
        /// </summary>
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set
            {
                if (value != isReadOnly)
                {
                    isReadOnly = value;
                    NotifyOfPropertyChange(() => IsReadOnly);
                    NotifyOfPropertyChange(() => IsEnabled);
                }
            }
        }

        public bool IsEnabled
        {
            get { return !isReadOnly; }
        }

        public string Name
        {
            get { return name; }
            set
            {
                if (value != name)
                {
                    name = value;
                    NotifyOfPropertyChange(() => Name);
                }
            }
        }

        public double UpdateRate
        {
            get { return updateRate; }
            set
            {
                if (value == updateRate)
                    return;

                updateRate = value;
                this.NotifyOfPropertyChange(() => UpdateRate);
            }
        }

        /// <summary>
        /// True only while a USBL editor exists and the model reports a hydrophone. Setting it
        /// edits the model immediately instead of waiting for SaveChanges, and HasChanges and
        /// RevertChanges contain no step for the toggle itself.
        /// </summary>
        public bool HasUsbl
        {
            get { return EditUsblCalculationsViewModel != null && interpolatedBodyStateCalc.HasUsblHydrophone; }
            set
            {
                if (value != HasUsbl)
                {                    
                    // An existing USBL editor is torn down first, whichever way the flag is being
                    // switched.
                    if (EditUsblCalculationsViewModel != null)
                    {
                        // Removing existing calculations needs confirmation; answering No skips
                        // the clearing below, but the code from the value check onward still runs.
                        if (EditUsblCalculationsViewModel.UsblCalculationVMs.Any())
                        {
                            var result = MessageBox.Show("Are you sure you wish to remove all USBL Calculations from this calculation?", "Confirm Remove", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                            if (result == MessageBoxResult.Yes)
                            {
                                // Clears the editor's view-model list and the model's list, then
                                // drops the hydrophone flag, so HasUsbl reads false from here on.
                                EditUsblCalculationsViewModel.UsblCalculationVMs.Clear();
                                interpolatedBodyStateCalc.ClearUsblCalculations();
                                interpolatedBodyStateCalc.HasUsblHydrophone = false;
                                // A USBL tab that is about to be hidden cannot stay selected, so
                                // the selection moves to Geo 2D.
                                if (UsblTabIsSelected)
                                {
                                    UsblTabIsSelected = false;
                                    Geo2DTabIsSelected = true;
                                }
                                // Disposed after the clearing, then nulled so the getters that
                                // test for an editor find none.
                                EditUsblCalculationsViewModel.Dispose();
                                EditUsblCalculationsViewModel = null;
                            }
                        }
                        else
                        {
                            // With no calculations to lose there is no prompt: the model's list is
                            // cleared directly and the editor is dropped.
                            interpolatedBodyStateCalc.UsblCalculations.Clear();
                            EditUsblCalculationsViewModel = null;
                            interpolatedBodyStateCalc.HasUsblHydrophone = false;
                            if (UsblTabIsSelected)
                            {
                                UsblTabIsSelected = false;
                                Geo2DTabIsSelected = true;
                            }
                        }
                    }
                    // Enabling marks the hydrophone on the model, builds an editor over the
                    // model's USBL calculations and provider, and selects the USBL tab while
                    // clearing the Geo 2D, elevation, heading and pitch/roll flags.
                    if (value)
                    {
                        interpolatedBodyStateCalc.HasUsblHydrophone = true;
                        EditUsblCalculationsViewModel = new EditUsblCalculationsViewModel(interpolatedBodyStateCalc.UsblCalculations, interpolatedBodyStateCalc.UsblDataProvider, interpolatedBodyStateCalc);
                        Geo2DTabIsSelected = false;
                        ElevTabIsSelected = false;
                        HdgTabIsSelected = false;
                        PRTabIsSelected = false;
                        UsblTabIsSelected = true;
                    }
                    // UsblTabVisibility is derived from HasUsbl and so needs its own notification;
                    // the tab flags are announced again as well. The model's config change fires
                    // here, not in SaveChanges.
                    NotifyOfPropertyChange(() => HasUsbl);
                    
                    NotifyOfPropertyChange(() => UsblTabVisibility);
                    NotifyOfPropertyChange(() => Geo2DTabIsSelected);
                    NotifyOfPropertyChange(() => ElevTabIsSelected);
                    NotifyOfPropertyChange(() => HdgTabIsSelected);
                    NotifyOfPropertyChange(() => PRTabIsSelected);
                    NotifyOfPropertyChange(() => UsblTabIsSelected);
                    interpolatedBodyStateCalc.NotifyConfigChanged();
                }
            }
        }

        /// <summary>
        /// No equality guard: every set raises the notification, even when the value is unchanged.
        /// </summary>
        public bool UseObservedVelocity
        {
            get { return useObservedVelocity; }
            set
            {
                useObservedVelocity = value;
                NotifyOfPropertyChange(() => UseObservedVelocity);
            }
        }

        #region Geographic 2D Tab

        public bool Geo2DTabIsSelected
        {
            get { return geo2DTabIsSelected; }
            set
            {
                if (value != geo2DTabIsSelected)
                {
                    geo2DTabIsSelected = value;
                    NotifyOfPropertyChange(() => Geo2DTabIsSelected);
                }
            }
        }

        public EditGeographic2DProviderViewModel EditGeographic2DProviderViewModel { get; protected set; }

        #endregion

        #region Velocity Tab

        public EditVelocityHorizontalProviderViewModel EditVelocityHorizontalProviderViewModel { get; protected set; }
        public bool VelHorTabIsSelected
        {
            get { return velHorTabIsSelected; }
            set
            {
                if (value != velHorTabIsSelected)
                {
                    velHorTabIsSelected = value;
                    NotifyOfPropertyChange(() => VelHorTabIsSelected);
                }
            }
        }

        #endregion

        #region Elevation Tab
        public bool ElevTabIsSelected
        {
            get { return elevTabIsSelected; }
            set
            {
                if (value != elevTabIsSelected)
                {
                    elevTabIsSelected = value;
                    NotifyOfPropertyChange(() => ElevTabIsSelected);
                }
            }
        }

        public EditElevationProviderViewModel EditElevationProviderViewModel { get; protected set; }

        #endregion

        #region Heading Tab

        public bool HdgTabIsSelected
        {
            get { return hdgTabIsSelected; }
            set
            {
                if (value != hdgTabIsSelected)
                {
                    hdgTabIsSelected = value;
                    NotifyOfPropertyChange(() => HdgTabIsSelected);
                }
            }
        }

        public EditHeadingProviderViewModel EditHeadingProviderViewModel { get; protected set; }

        #endregion

        #region Pitch/Roll Tab

        public bool PRTabIsSelected
        {
            get { return prTabIsSelected; }
            set
            {
                if (value != prTabIsSelected)
                {
                    prTabIsSelected = value;
                    NotifyOfPropertyChange(() => PRTabIsSelected);
                }
            }
        }

        public EditPitchRollProviderViewModel EditPitchRollProviderViewModel { get; protected set; }

        #endregion

        #region Usbl Tab

        public bool UsblTabIsSelected
        {
            get { return usblTabSelected; }
            set
            {
                if (value != usblTabSelected)
                {
                    usblTabSelected = value;
                    NotifyOfPropertyChange(() => UsblTabIsSelected);
                }
            }
        }

        /// <summary>
        /// Hidden rather than Collapsed, so in WPF the tab keeps its layout space while USBL is
        /// off.
        /// </summary>
        public Visibility UsblTabVisibility
        {
            get
            {
                if (!HasUsbl) return Visibility.Hidden;
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// The protected setter notifies on every assignment, including null, so bindings to the
        /// USBL editor rebind when it is replaced or removed.
        /// </summary>
        public EditUsblCalculationsViewModel EditUsblCalculationsViewModel
        {
            get { return editUsblCalculationsViewModel; }
            protected set
            {
                editUsblCalculationsViewModel = value;
                NotifyOfPropertyChange(() => EditUsblCalculationsViewModel);
            }
        }

        #endregion

        #region IEditableViewModel
        
        /// <summary>
        /// Toggling HasUsbl is not compared here, because that toggle has already written to the
        /// model; only the USBL editor's own CanSave counts, and only while that editor exists.
        /// </summary>
        public override bool HasChanges()
        {
            //Has Changes if the name or update rate differ, if any of the editors have changes or if the observed velocity setting differs
            return (interpolatedBodyStateCalc.Name != Name ||
                    interpolatedBodyStateCalc.UpdateRate.NE(UpdateRate) ||
                    EditGeographic2DProviderViewModel.CanSave ||
                    EditVelocityHorizontalProviderViewModel.CanSave ||
                    EditElevationProviderViewModel.CanSave ||
                    EditHeadingProviderViewModel.CanSave ||                    
                    EditPitchRollProviderViewModel.CanSave ||
                    (EditUsblCalculationsViewModel?.CanSave ?? false) ||
                    UseObservedVelocity != interpolatedBodyStateCalc.UseObservedVelocity);
        }

        /// <summary>
        /// Writes the name unconditionally and the observed-velocity flag only if it changed. It
        /// saves the geographic, elevation, heading and pitch/roll editors unconditionally, the
        /// velocity editor only when it reports CanSave, and the USBL editor only if it exists. The
        /// update rate goes through SetUpdateRate only when NE reports a difference, and a single
        /// config-change notification follows every write.
        /// </summary>
        public override void SaveChanges()
        {
            interpolatedBodyStateCalc.Name = Name;           
            
            if (interpolatedBodyStateCalc.UseObservedVelocity != UseObservedVelocity)
                interpolatedBodyStateCalc.UseObservedVelocity = UseObservedVelocity;
            EditGeographic2DProviderViewModel.Save();

            if (EditVelocityHorizontalProviderViewModel.CanSave)
                EditVelocityHorizontalProviderViewModel.Save();

            EditElevationProviderViewModel.Save();
            EditHeadingProviderViewModel.Save();
            EditPitchRollProviderViewModel.Save();

            EditUsblCalculationsViewModel?.Save();
 
            if (interpolatedBodyStateCalc.UpdateRate.NE(UpdateRate))
            {
                interpolatedBodyStateCalc.SetUpdateRate(UpdateRate);
            }

            interpolatedBodyStateCalc.NotifyConfigChanged();
        }

        /// <summary>
        /// Copies model values back into the buffers and reverts only the sub-editors that report
        /// unsaved changes; the USBL editor is asked to revert whenever it exists. The same tab
        /// fallback as in the model setter closes the method.
        /// </summary>
        public override void RevertChanges()
        {
            if (Name != interpolatedBodyStateCalc.Name)
                Name = interpolatedBodyStateCalc.Name;

            UpdateRate = interpolatedBodyStateCalc.UpdateRate;

            if (EditGeographic2DProviderViewModel.CanSave)
                EditGeographic2DProviderViewModel.Revert();

            if (EditVelocityHorizontalProviderViewModel.CanSave)
                EditVelocityHorizontalProviderViewModel.Revert();

            if (EditElevationProviderViewModel.CanSave)
                EditElevationProviderViewModel.Revert();

            if (EditHeadingProviderViewModel.CanSave)
                EditHeadingProviderViewModel.Revert();

            if (EditPitchRollProviderViewModel.CanSave)
                EditPitchRollProviderViewModel.Revert();

            if (interpolatedBodyStateCalc.UseObservedVelocity != UseObservedVelocity)
                UseObservedVelocity = interpolatedBodyStateCalc.UseObservedVelocity;

            EditUsblCalculationsViewModel?.Revert();
            if (!HasUsbl && UsblTabIsSelected) UsblTabIsSelected = false;
            if (!Geo2DTabIsSelected && !ElevTabIsSelected && !HdgTabIsSelected && !PRTabIsSelected && !UsblTabIsSelected)
                Geo2DTabIsSelected = true;
        }

        #endregion

    }
}
