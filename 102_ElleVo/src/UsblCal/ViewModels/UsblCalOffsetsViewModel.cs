/*
 * Edits a working copy of the calibration's processing configuration: lever arms, system offsets,
 * heading/pitch/roll C-O angles, and a list of reference systems, each wrapped in its own view
 * model. The copy is built from cal.Config by the constructor and again by RevertChanges, so edits
 * stay off the calibration until SaveChangesAsync writes them back. Adding or removing a reference
 * system sets a flag that HasChanges checks along with config equality and each item view model's
 * own HasChanges. The add/remove buttons view model is handed this instance as its IAddRemove
 * target.
 */
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.UsblCal.Models;

namespace ElleVo.UsblCal.ViewModels
{
    public sealed class UsblCalOffsetsViewModel : AsyncSaveableScreen, IAddRemove
    {
        #region Properties

        /// <summary>
        /// Not readonly because RevertChanges replaces the whole working copy with a fresh one.
        /// </summary>
        private UsblCalProcessingConfig localConfig;
        private readonly UsblCalibration cal;
        private ReferenceSystemViewModel selectedReferenceSystem;
        /// <summary>
        /// Records additions and removals in ReferenceSystems, which localConfig cannot show
        /// because its own list is rewritten only on save.
        /// </summary>
        private bool changed;
        #endregion

        #region Constructor

        public UsblCalOffsetsViewModel(UsblCalibration cal) : base(DialogButtons.Ok | DialogButtons.Cancel)
        {
            DisplayName = "Offsets";
            this.cal = cal;
            localConfig = new UsblCalProcessingConfig(cal.Config);
            ReferenceSystems = new BindableCollection<ReferenceSystemViewModel>();
            foreach (ReferenceSystemConfig referenceSystemConfig in localConfig.ReferenceSystems)
            {
                ReferenceSystems.Add(new ReferenceSystemViewModel(referenceSystemConfig));
            }
            // Null when the config has no reference systems, and PositionSourceLeverArm then reads
            // null.
            SelectedReferenceSystem = ReferenceSystems.FirstOrDefault();
            AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.Add | AddRemoveButtons.Remove, this);
            // Rebuilds the working copy and list once more, then calls Refresh so every binding
            // reads the new values.
            RevertChanges();
        }
        #endregion

        #region Public Properties

        public BindableCollection<ReferenceSystemViewModel> ReferenceSystems { get; set; }
        public string UsblDeviceName => cal.UsblSystemDataSourceName;
        public string ElevationDeviceName => cal.ElevationSystemDataSourceName;
        public string HeadingDeviceName => cal.HeadingSystemDataSourceName;
        public string PitchRollDeviceName => cal.PitchRollSystemDataSourceName;

        public ReferenceSystemViewModel SelectedReferenceSystem
        {
            get => selectedReferenceSystem;
            set
            {
                selectedReferenceSystem = value;
                NotifyOfPropertyChange(nameof(SelectedReferenceSystem));
                // PositionSourceLeverArm is derived from the selection, so it has to be re-read
                // whenever the selection changes.
                NotifyOfPropertyChange(nameof(PositionSourceLeverArm));
            }
        }

        /// <summary>
        /// Reads and writes the Offsets of the selected reference system; with nothing selected, a
        /// write is dropped but the change is still announced.
        /// </summary>
        public Engineering3D PositionSourceLeverArm
        {
            get => SelectedReferenceSystem?.Offsets;
            set
            {
                if (SelectedReferenceSystem != null)
                    SelectedReferenceSystem.Offsets = value;
                NotifyOfPropertyChange(nameof(PositionSourceLeverArm));
            }
        }

        public Engineering3D UsblLeverArm
        {
            get => localConfig.UsblLeverArm;
            set
            {
                localConfig.UsblLeverArm = value;
                NotifyOfPropertyChange(nameof(UsblLeverArm));
            }
        }

        public Engineering3D UsblSystemOffsets
        {
            get => localConfig.UsblSystemOffsets;
            set
            {
                localConfig.UsblSystemOffsets = value;
                NotifyOfPropertyChange(nameof(UsblSystemOffsets));
            }
        }

        public Engineering3D ElevationSourceLeverArm
        {
            get => localConfig.ElevationSourceLeverArm;
            set
            {
                localConfig.ElevationSourceLeverArm = value;
                NotifyOfPropertyChange(nameof(ElevationSourceLeverArm));
            }
        }

        public Angle HeadingCMinusO
        {
            get => localConfig.HeadingCMinusO;
            set
            {
                localConfig.HeadingCMinusO = value;
                NotifyOfPropertyChange(nameof(HeadingCMinusO));
            }
        }
        public Angle PitchCMinusO
        {
            get => localConfig.PitchCMinusO;
            set
            {
                localConfig.PitchCMinusO = value;
                NotifyOfPropertyChange(nameof(PitchCMinusO));
            }
        }
        public Angle RollCMinusO
        {
            get => localConfig.RollCMinusO;
            set
            {
                localConfig.RollCMinusO = value;
                NotifyOfPropertyChange(nameof(RollCMinusO));
            }
        }

        #endregion

        #region Public Methods


        /// <summary>
        /// Checks in order: scalar config edits, then list additions and removals, then edits
        /// inside each item; the first hit returns true.
        /// </summary>
        public override bool HasChanges()
        {
            if (!localConfig.Equals(cal.Config))
            {
                return true;
            }
            if (changed)
            {
                return true;
            }
            foreach (ReferenceSystemViewModel vm in ReferenceSystems)
            {
                if (vm.HasChanges())
                {
                    return true;
                }
            }

            return false;
        }

        public override void SaveChanges()
        {
        }

        public override void RevertChanges()
        {
            localConfig = new UsblCalProcessingConfig(cal.Config);
            changed = false;
            // Clearing drops every item view model, including unsaved edits and items added since
            // the last save.
            ReferenceSystems.Clear();
            foreach (ReferenceSystemConfig modelReferenceSystem in localConfig.ReferenceSystems)
            {
                ReferenceSystems.Add(new ReferenceSystemViewModel(modelReferenceSystem));
            }
            SelectedReferenceSystem = ReferenceSystems.FirstOrDefault();
            Refresh();
        }

        public bool CanRemove()
        {
            return SelectedReferenceSystem != null;
        }

        public void Remove()
        {
            changed = true;
            ReferenceSystems.Remove(SelectedReferenceSystem);
        }

        public bool CanAdd()
        {
            return true;
        }

        public void Add()
        {
            changed = true;
            // New items are built from ReferenceSystemConfig(0) and go to the end of the list; the
            // selection stays where it was.
            ReferenceSystems.Add(new ReferenceSystemViewModel(new ReferenceSystemConfig(0)));
        }

        #endregion

        #region Dialog Box

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; set; }

        #endregion

        #region SaveChangesAsync

        /// <summary>
        /// Each item view model saves its edits into its Model first, so the rebuilt list below
        /// carries them into cal.Config.
        /// </summary>
        public override async Task SaveChangesAsync()
        {
            changed = false;
            foreach (ReferenceSystemViewModel vm in ReferenceSystems)
            {
                vm.SaveChanges();
            }
            // Clear then AddRange leaves localConfig listing exactly the view models' models, in
            // display order, with removed items gone.
            localConfig.ReferenceSystems.Clear();
            localConfig.ReferenceSystems.AddRange(ReferenceSystems.Select(s => s.Model));
            // The reference systems and then the remaining properties are copied from the working
            // copy into the calibration's live config.
            cal.Config.UpdateReferenceSystems(localConfig);
            cal.Config.UpdatePropertiesFrom(localConfig);
        }
        #endregion
    }
}
