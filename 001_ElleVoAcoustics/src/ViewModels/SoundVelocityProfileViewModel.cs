namespace ElleVo.Acoustics.ViewModels
{
    using ElleVo.Acoustics.Models;
    using ElleVo.Common;
    using ElleVo.Common.Charts.ViewModels;
    using ElleVo.Common.Commands;
    using ElleVo.Common.Coordinates;
    using ElleVo.Common.Extensions;
    using ElleVo.Common.Units;
    using ElleVo.Framework;
    using ElleVo.Framework.ViewModels;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Defines a view model for SoundVelocityProfile
    /// </summary>
    public class SoundVelocityProfileViewModel : AsyncSaveableScreen, IDataErrorInfo, IAddRemove
    {
        /// <summary>
        /// Profile Service implementation
        /// </summary>
        private readonly ISoundVelocityProfileManagementService service;

        /// <summary>
        /// Indicates if records were added or deleted
        /// </summary>
        private bool addedOrDeleted;

        /// <summary>
        /// Backing field for SoundVelocityProfile
        /// </summary>
        private SoundVelocityProfile soundVelocityProfile;

        /// <summary>
        /// Backing field for Sound Velocity Profile name
        /// </summary>
        private string name;

        /// <summary>
        /// Initializes a new instance of the SoundVelocityProfileViewModel class
        /// </summary>
        /// <param name="soundVelocityProfile">sound velocity profile</param>
        /// <param name="service">sound velocity profile service</param>
        /// <param name="buttons">dialog buttons to display when loading dialog box</param>
        public SoundVelocityProfileViewModel(SoundVelocityProfile soundVelocityProfile, ISoundVelocityProfileManagementService service, DialogButtons buttons = DialogButtons.Ok | DialogButtons.Cancel | DialogButtons.Apply) : base(buttons)
        {
            this.service = service;
            this.DisplayName = "View/Edit Sound Velocity Profile";
            this.soundVelocityProfile = soundVelocityProfile;
            this.SoundVelocityProfileVM = new ObservableCollection<SoundVelocityViewModel>();

            this.ShowObservedSoundVelocity = true;
            this.rayPoints = new ObservableCollection<Point>();

            // These are the default ray parameters shown before the user changes them: start 1.2,
            // end 13, range 400, angle 1 degree.
            this.RayStartDepth = new Length(1.2);
            this.RayEndDepth = new Length(13);
            this.RayRange = 400;
            this.RayAngle = 1;

            // RevertChanges fills the edit copies and the sample rows from the profile, so it must
            // run after the collections above exist. Add/remove buttons are created afterwards.
            this.RevertChanges();
            this.AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.Add | AddRemoveButtons.Delete, this);
        }

        /// <summary>
        /// Backing field for the Points of a ray path
        /// </summary>
        private ObservableCollection<Point> rayPoints;

        /// <summary>
        /// Gets or sets the SoundVelocityProfile associated with this view model
        /// </summary>
        public SoundVelocityProfile SoundVelocityProfile
        {
            get
            {
                return this.soundVelocityProfile;
            }

            set
            {
                this.soundVelocityProfile = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the sound velocity profile
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                this.name = value;
                this.NotifyOfPropertyChange(nameof(Name));
            }
        }

        /// <summary>
        /// Gets or sets the surface position of the of the SVP
        /// </summary>
        public Geographic2D Geographic2D { get; set; }

        /// <summary>
        /// Gets or sets the creation time of the SVP
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// Gets or sets the description of the profile
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets an observble collection for Sound Velocity Profiles
        /// </summary>
        public ObservableCollection<SoundVelocityViewModel> SoundVelocityProfileVM { get; set; }

        /// <summary>
        /// Backing field for SelectedItem
        /// </summary>
        private SoundVelocityViewModel selectedItem;

        /// <summary>
        /// Gets or sets the selectedItem
        /// </summary>
        public SoundVelocityViewModel SelectedItem
        {
            get
            {
                return this.selectedItem;
            }

            set
            {
                this.selectedItem = value;

                // Selecting a single row clears any multi-row selection. SelectedSoundVelocities
                // clears SelectedItem in turn, and the null checks on both sides stop the two
                // setters from calling each other forever.
                if (selectedItem != null)
                {
                    this.SelectedSoundVelocities = null;
                }

                this.NotifyOfPropertyChange(nameof(SelectedItem));
            }
        }

        /// <summary>
        /// Backing field for ShallowestPoint
        /// </summary>
        private Length shallowestPoint;

        /// <summary>
        /// Gets or sets the shallowest depth of the SVP
        /// </summary>
        public Length ShallowestPoint
        {
            get
            {
                return this.shallowestPoint;
            }

            set
            {
                this.shallowestPoint = value;
                this.NotifyOfPropertyChange(nameof(ShallowestPoint));
            }
        }

        /// <summary>
        /// Backing field for DeepestPoint
        /// </summary>
        private Length deepestPoint;

        /// <summary>
        /// Gets or sets the deepest sample of the SVP
        /// </summary>
        public Length DeepestPoint
        {
            get
            {
                return this.deepestPoint;
            }

            set
            {
                this.deepestPoint = value;
                this.NotifyOfPropertyChange(nameof(DeepestPoint));
            }
        }

        /// <summary>
        /// Backing field for SoundVelocityAtShallowest
        /// </summary>
        private Speed soundVelocityAtShallowest;

        /// <summary>
        /// Gets or sets the sound velocity at the shallowest sample
        /// </summary>
        public Speed SoundVelocityAtShallowest
        {
            get
            {
                return this.soundVelocityAtShallowest;
            }

            set
            {
                this.soundVelocityAtShallowest = value;
                this.NotifyOfPropertyChange(nameof(SoundVelocityAtShallowest));
            }
        }

        /// <summary>
        /// Backing field for SoundVelocityAtDeepest
        /// </summary>
        private Speed soundVelocityAtDeepest;

        /// <summary>
        /// Gets or sets the sound velocity at the deepest sample
        /// </summary>
        public Speed SoundVelocityAtDeepest
        {
            get
            {
                return this.soundVelocityAtDeepest;
            }

            set
            {
                this.soundVelocityAtDeepest = value;
                this.NotifyOfPropertyChange(nameof(SoundVelocityAtDeepest));
            }
        }

        /// <summary>
        /// Backing field for AverageSoundVelocity
        /// </summary>
        private Speed averageSoundVelocity;

        /// <summary>
        /// Gets or sets the average sound velocity
        /// </summary>
        public Speed AverageSoundVelocity
        {
            get
            {
                return this.averageSoundVelocity;
            }

            set
            {
                this.averageSoundVelocity = value;
                this.NotifyOfPropertyChange(nameof(AverageSoundVelocity));
            }
        }

        /// <summary>
        /// Backing field for AverageDensity
        /// </summary>
        private Density averageDensity;

        /// <summary>
        /// Gets or sets the average density
        /// </summary>
        public Density AverageDensity
        {
            get
            {
                return this.averageDensity;
            }

            set
            {
                this.averageDensity = value;
                this.NotifyOfPropertyChange(nameof(AverageDensity));
            }
        }

        /// <summary>
        /// Gets or sets the selected index 
        /// </summary>
        private int selectedIndex;

        /// <summary>
        /// Gets or sets the selected index
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return this.selectedIndex;
            }

            set
            {
                this.selectedIndex = value;
                this.NotifyOfPropertyChange(nameof(SelectedIndex));
            }
        }

        /// <summary>
        /// Backing field
        /// </summary>
        private IEnumerable<SoundVelocityViewModel> selectedSoundVelocities;

        /// <summary>
        /// Gets or sets the selected SoundVelocityViewModels
        /// </summary>
        public IEnumerable<SoundVelocityViewModel> SelectedSoundVelocities
        {
            get
            {
                return this.selectedSoundVelocities;
            }

            set
            {
                // A non-null multi-selection clears the single selection. This setter raises no
                // change notification.
                if (value != null)
                {
                    this.SelectedItem = null;
                }
                
                this.selectedSoundVelocities = value;
            }
        }

        /// <summary>
        /// Backing field for SigmaSoundVelocity
        /// </summary>
        private Speed sigmaSoundVelocity;

        /// <summary>
        /// Gets or sets the error
        /// </summary>
        public Speed SigmaSoundVelocity
        {
            get
            {
                return this.sigmaSoundVelocity;
            }

            set
            {
                this.sigmaSoundVelocity = value;
                this.NotifyOfPropertyChange(nameof(SigmaSoundVelocity));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the profile is multi-point
        /// </summary>
        public bool IsMultiPoint { get; set; }

        /// <summary>
        /// Gets or sets the start depth of a ray path
        /// </summary>
        public Length RayStartDepth { get; set; }

        /// <summary>
        /// Gets or sets the end depth of a ray path
        /// </summary>
        public Length RayEndDepth { get; set; }

        /// <summary>
        /// Gets or sets a range field for ray path distance
        /// </summary>
        public double RayRange { get; set; }

        /// <summary>
        /// Gets or sets a ray angle field for a ray path
        /// </summary>
        public double RayAngle { get; set; }

        /// <summary>
        /// Gets an observable collection of Points for plotting a ray path
        /// </summary>
        public ObservableCollection<Point> RayPoints
        {
            get
            {
                return this.rayPoints;
            }
        }

        /// <summary>
        /// Backing field
        /// </summary>
        private MultiSeriesViewModel multiSeriesViewModel;

        /// <summary>
        /// Gets the chart view model holding the Sound Velocity Profile series
        /// </summary>
        public MultiSeriesViewModel MultiSeriesViewModel
        {
            get
            {
                if (multiSeriesViewModel == null)
                {
                    multiSeriesViewModel = new MultiSeriesViewModel();
                }

                return multiSeriesViewModel;
            }
        }

        /// <summary>
        /// The initialize method
        /// </summary>
        private void Initialize()
        {
            // Runs on a pool thread; the UI-bound parts of UpdateChartAndData marshal themselves
            // to the dispatcher.
            global::System.Threading.Tasks.Task.Run(() =>
            {
                this.UpdateChartAndData();
            });
        }

        private bool showCalculatedSoundVelocity;

        public bool ShowCalculatedSoundVelocity
        {
            get
            {
                return this.showCalculatedSoundVelocity;
            }

            set
            {
                if (value == this.showCalculatedSoundVelocity)
                {
                    return;
                }

                this.showCalculatedSoundVelocity = value;
                this.NotifyOfPropertyChange(nameof(ShowCalculatedSoundVelocity));
            }
        }

        private bool showObservedSoundVelocity;

        public bool ShowObservedSoundVelocity
        {
            get
            {
                return this.showObservedSoundVelocity;
            }

            set
            {
                if (value == this.showObservedSoundVelocity)
                {
                    return;
                }

                this.showObservedSoundVelocity = value;
                this.NotifyOfPropertyChange(nameof(ShowObservedSoundVelocity));
            }
        }

        private bool showDensity;

        public bool ShowDensity
        {
            get
            {
                return this.showDensity;
            }

            set
            {
                if (value == this.showDensity)
                {
                    return;
                }

                this.showDensity = value;
                this.NotifyOfPropertyChange(nameof(ShowDensity));
            }
        }

        private bool showTemperature;

        public bool ShowTemperature
        {
            get
            {
                return this.showTemperature;
            }

            set
            {
                if (value == this.showTemperature)
                {
                    return;
                }

                this.showTemperature = value;
                this.NotifyOfPropertyChange(nameof(ShowTemperature));
            }
        }

        private int isUpdating;

        /// <summary>
        /// Update the SVP chart and associated data
        /// </summary>
        private void UpdateChartAndData()
        {
            // Interlocked.Exchange sets the flag and returns its previous value in one step, so
            // only a caller that finds it 0 runs the body. A refresh requested while another is in
            // progress is dropped, not queued, so the chart may miss the latest edit until the
            // next refresh.
            if (global::System.Threading.Interlocked.Exchange(ref this.isUpdating, value: 1) == default(int))
            {
                try
                {
                    // Min and Max throw InvalidOperationException on an empty collection if Depth
                    // is a value type. The catch below then only traces the message, so every
                    // summary value keeps its previous content.
                    this.ShallowestPoint = this.SoundVelocityProfileVM.Select(s => s.Depth).Min();
                    this.DeepestPoint = this.SoundVelocityProfileVM.Select(s => s.Depth).Max();

                    // The depth is matched by equality against the minimum just found, so the
                    // first sample at that depth supplies the velocity. If no sample matches, the
                    // previous value stays.
                    var vm = this.SoundVelocityProfileVM.FirstOrDefault(s => s.Depth == this.ShallowestPoint);
                    if (vm != null)
                    {
                        this.SoundVelocityAtShallowest = vm.Velocity;
                    }

                    vm = this.SoundVelocityProfileVM.FirstOrDefault(s => s.Depth == this.DeepestPoint);
                    if (vm != null)
                    {
                        this.SoundVelocityAtDeepest = vm.Velocity;
                    }

                    // The averages read the model profile, not the edited view models, and count
                    // only samples with IsUsed set. Unsaved edits in the grid are therefore not
                    // reflected until they are saved back into the profile. With no used samples,
                    // Average throws and the catch takes over.
                    this.AverageSoundVelocity = 
                        Speed.FromMetersPerSecond(
                            this.soundVelocityProfile.Where(s => s.IsUsed)
                                .Select(s => s.Velocity).Average(t => t.MetresPerSecond));

                    this.AverageDensity =
                        Density.FromKilogramsPerCubicMetre(
                            this.soundVelocityProfile.Where(s => s.IsUsed)
                                .Select(s => s.Density).Average(t => t.KilogramsPerCubicMetre));

                    // The axis is depth only if every row has a valid depth; a single invalid
                    // depth switches the whole chart to pressure.
                    var yAxisOption = this.SoundVelocityProfileVM.All(s => s.Depth.IsValid) ? YAxisOption.Elevation : YAxisOption.Pressure;

                    this.MultiSeriesViewModel.ShowCrossHair = true;

                    // SeriesSource is bound to the view, so each change is marshalled to the UI
                    // dispatcher because this method runs on a pool thread. Clearing first keeps
                    // the series from being added twice on each refresh.
                    global::System.Windows.Application.Current.Dispatcher.InvokeIfRequired(() => { this.MultiSeriesViewModel.SeriesSource.Clear(); });

                    if (this.ShowObservedSoundVelocity)
                    {
                        global::System.Windows.Application.Current.Dispatcher.InvokeIfRequired(
                            () =>
                                {
                                    this.MultiSeriesViewModel.SeriesSource.Add(
                                        new SoundVelocitySeriesViewModel(this.soundVelocityProfile, yAxisOption));
                                });
                    }

                    if (this.ShowCalculatedSoundVelocity)
                    {
                        global::System.Windows.Application.Current.Dispatcher.InvokeIfRequired(
                            () =>
                                {
                                    this.MultiSeriesViewModel.SeriesSource.Add(
                                        new CalcSoundVelocitySeriesViewModel(this.soundVelocityProfile, yAxisOption));
                                });
                    }

                    if (this.ShowDensity)
                    {
                        // The density series is added only if at least one sample has a valid
                        // density, so the toggle can be on while no density curve appears.
                        if (this.SoundVelocityProfile.Any(s => s.Density.IsValid))
                        {
                            global::System.Windows.Application.Current.Dispatcher.InvokeIfRequired(
                                () =>
                                {
                                    this.MultiSeriesViewModel.SeriesSource.Add(
                                        new DensitySeriesViewModel(this.soundVelocityProfile, yAxisOption));
                                });
                        }
                    }

                    if (this.ShowTemperature)
                    {
                        // The temperature series follows the same rule as density: it needs at
                        // least one valid temperature.
                        if (this.SoundVelocityProfile.Any(s => s.Temperature.IsValid))
                        {
                            global::System.Windows.Application.Current.Dispatcher.InvokeIfRequired(
                                () =>
                                {
                                    this.MultiSeriesViewModel.SeriesSource.Add(
                                        new TemperatureSeriesViewModel(this.soundVelocityProfile, yAxisOption));
                                });
                        }
                    }
                }
                catch (Exception e)
                {
                    // All failures are only traced, so a refresh that throws leaves the chart and
                    // summary partly updated with no message shown.
                    global::System.Diagnostics.Trace.WriteLine(e.Message);
                }
                finally
                {
                    // Clearing the flag in finally lets a failed refresh still allow later ones;
                    // if this step is skipped, the chart would never update again for this
                    // instance.
                    global::System.Threading.Interlocked.Exchange(ref this.isUpdating, value: 0);
                }
            }
        }

        /// <summary>
        /// Gets a command that updates the chart based on the current data
        /// </summary>
        private AsyncDelegateCommand updateChartCommand;

        /// <summary>
        /// Gets a command that updates the chart based on the current data
        /// </summary>
        public ICommand UpdateChartCommand
        {
            get
            {
                return
                    this.updateChartCommand
                    ?? (this.updateChartCommand =
                    new AsyncDelegateCommand(async () => await this.UpdateChartAsync(), () => this.CanUpdateChart()));
            }
        }

        private async Task UpdateChartAsync()
        {
            await Task.Run(() => UpdateChartAndData());
        }

        /// <summary>
        /// Determine whether the chart can be updated
        /// </summary>
        /// <returns>true if the chart can be updated</returns>
        public bool CanUpdateChart()
        {
            return true;
        }

        /// <summary>
        /// Determine whether the SoundVelocityProfile has changes
        /// </summary>
        /// <returns>true if the SoundVelocityProfile has changes</returns>
        public override bool HasChanges()
        {
            if (this.addedOrDeleted)
            {
                return true;
            }

            // An invalid position never counts as a change, even if it differs from the stored
            // one.
            if (!this.Geographic2D.IsInvalid && this.Geographic2D != this.soundVelocityProfile.Geographic2D)
            {
                return true;
            }

            if (this.IsMultiPoint != this.soundVelocityProfile.IsMultiPoint)
            {
                return true;
            }

            if (this.SigmaSoundVelocity != this.soundVelocityProfile.SigmaSoundVelocity)
            {
                return true;
            }

            if (this.Name != this.soundVelocityProfile.Name ||
                this.Time != this.soundVelocityProfile.Time ||
                this.Description != this.soundVelocityProfile.Description)
            {
                return true;
            }

            // Per-row edits are detected by each row's own HasChanges; additions, removals and
            // insertions are tracked separately by addedOrDeleted.
            if (SoundVelocityProfileVM.Any(s => s.HasChanges()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Persist SoundVelocityProfile changes
        /// </summary>
        public override void SaveChanges()
        {
        }

        /// <summary>
        /// Persist SoundVelocityProfile changes
        /// </summary>
        public override async Task SaveChangesAsync()
        {
            // Each field is copied back only when it differs, which avoids touching unchanged
            // properties on the profile entity.
            if (this.Name != this.soundVelocityProfile.Name)
            {
                this.soundVelocityProfile.Name = this.Name;
            }

            if (this.Geographic2D != this.soundVelocityProfile.Geographic2D)
            {
                this.soundVelocityProfile.Geographic2D = this.Geographic2D;
            }

            if (this.Time != this.soundVelocityProfile.Time)
            {
                this.soundVelocityProfile.Time = this.Time;
            }

            if (this.Description != this.soundVelocityProfile.Description)
            {
                this.soundVelocityProfile.Description = this.Description;
            }

            if (this.IsMultiPoint != this.soundVelocityProfile.IsMultiPoint)
            {
                this.soundVelocityProfile.IsMultiPoint = this.IsMultiPoint;
            }

            if (this.SigmaSoundVelocity != this.soundVelocityProfile.SigmaSoundVelocity)
            {
                this.soundVelocityProfile.SigmaSoundVelocity = this.SigmaSoundVelocity;
            }

            // Both edited rows and new rows are collected here so the service receives the records
            // that need writing.
            var changedRecords = new List<SoundVelocity>();

            foreach (var svVM in this.SoundVelocityProfileVM)
            {
                if (svVM.HasChanges())
                {
                    // Each row is committed into its SoundVelocity before the lists are compared,
                    // so the profile holds the edited values.
                    svVM.SaveChanges();
                    changedRecords.Add(svVM.SoundVelocity);
                }
            }

            // Rows removed in the grid are found by reference: profile samples with no view model
            // left. ToArray takes a snapshot, so removing items does not change the sequence while
            // it is enumerated.
            var deleted = this.soundVelocityProfile.Except(this.SoundVelocityProfileVM.Select(s => s.SoundVelocity)).ToArray();
            foreach (var sv in deleted)
            {
                this.soundVelocityProfile.Remove(sv);
            }

            // New rows are samples that are not yet in the profile. They are appended at the end,
            // so a row placed mid-grid by Insert ends up last in the profile.
            foreach (var sv in this.SoundVelocityProfileVM.Select(s => s.SoundVelocity)
                                    .Except(this.soundVelocityProfile))
            {
                this.soundVelocityProfile.Add(sv);
                changedRecords.Add(sv);
            }

            this.addedOrDeleted = false;
            // The refresh is awaited before the profile is announced as changed and sent to the
            // service, so the summary reflects the saved samples.
            await Task.Run(() => this.UpdateChartAndData());
            this.soundVelocityProfile.NotifyChanged();

            await this.service.UpdateSoundVelocityProfileAsync(this.soundVelocityProfile, changedRecords);
        }

        /// <summary>
        /// Revert SoundVelocityProfile changes
        /// </summary>
        public override void RevertChanges()
        {
            // Discards the grid rows and rebuilds them from the profile, so any unsaved additions,
            // deletions and row edits are lost.
            this.SoundVelocityProfileVM.Clear();
            this.Name = this.soundVelocityProfile.Name;
            // A copy of the position is taken so that edits here do not change the profile's own
            // position before saving.
            this.Geographic2D = new Geographic2D(this.soundVelocityProfile.Geographic2D);
            this.Time = this.soundVelocityProfile.Time;
            this.Description = this.soundVelocityProfile.Description;
            this.IsMultiPoint = this.soundVelocityProfile.IsMultiPoint;
            this.SigmaSoundVelocity = this.soundVelocityProfile.SigmaSoundVelocity;

            foreach (var sv in this.soundVelocityProfile)
            {
                this.SoundVelocityProfileVM.Add(
                    new SoundVelocityViewModel(sv, this.soundVelocityProfile) { SaveOnDeactivate = true });
            }

            // Fire-and-forget refresh; this is also called from the constructor, so the chart
            // fills in after construction returns.
            Task.Run(() => UpdateChartAndData());
        }

        private RelayCommand plotRayPathCommand;

        /// <summary>
        /// Gets a command that command to plot a ray path
        /// </summary>
        public ICommand PlotRayPathCommand
        {
            get
            {
                return
                    this.plotRayPathCommand
                    ?? (this.plotRayPathCommand =
                    new RelayCommand(param => this.PlotRayPath(), param => { return true; }));
            }
        }

        /// <summary>
        /// Plot a ray path
        /// </summary>
        private void PlotRayPath()
        {
            // Each plot starts a new path. The ray is traced from range 0 at the start depth in
            // steps of 0.1 in depth.
            this.rayPoints.Clear();

            var point = new Point(0, this.RayStartDepth.Value);

            var depth = this.RayStartDepth;
            int i = 0;
            bool done = false;

            var cur_dist = new Length(0.1);

            // RayAngle is in degrees, for example 1 degree = 0.01745 radians.
            var theta_rad = this.RayAngle * Math.PI / 180;

            while (!done)
            {
                // Only every fifth step is stored, which thins the plotted path. The end point is
                // added on exit.
                if (i++ % 5 == 0)
                {
                    this.rayPoints.Add(point);
                }

                var gradient = this.soundVelocityProfile.GetSoundVelocityGradient(depth);
                var deltaDepth = cur_dist;

                var r3 = Math.Cos(theta_rad);

                var cur_sound_vel = this.soundVelocityProfile.GetSoundVelocity(depth).Item1;
                // This is the radius of the arc the ray follows over this step: the velocity
                // divided by the gradient times the cosine of the angle. A zero gradient gives an
                // infinite radius, so the step is then not limited by curvature.
                var delta_sound_velocity = Math.Abs(cur_sound_vel.MetresPerSecond / (gradient * r3));

                var nextDepth = depth + deltaDepth;
                var nextSoundVelocity = this.soundVelocityProfile.GetSoundVelocity(nextDepth).Item1;
                // By Snell's law, cos(next angle) = cos(angle) × next velocity / current velocity.
                // For example, cos 1° × 1500.5 / 1500 ≈ 1.00018.
                var r1 = r3 * nextSoundVelocity.MetresPerSecond / cur_sound_vel.MetresPerSecond;
                
                // A value above 1 has no arccosine: the ray turns back at this depth. Tracing
                // stops here, which means an upward turn is not followed.
                if (r1 > 1)
                {
                    this.rayPoints.Add(point);

                    // no more rays
                    return;
                }

                var theta_next_rad = Math.Acos(r1);
                var r2 = Math.Sin(theta_rad);
                var r4 = Math.Sin(theta_next_rad);
                // The horizontal advance is the arc radius times the change in sine between the
                // two angles.
                var deltaDist = Math.Abs(delta_sound_velocity * (r4 - r2));

                point.X = point.X + deltaDist;
                point.Y = nextDepth.Value;
                theta_rad = theta_next_rad;
                depth = nextDepth;

                // Tracing stops once the range, the end depth, or the surface is reached. Depth
                // only grows by 0.1 per step, so the surface test holds only if the start depth is
                // not positive.
                if ((point.X >= this.RayRange) || (point.Y >= this.RayEndDepth.Value) || (point.Y <= 0))
                {
                    this.rayPoints.Add(point);
                    return;
                }

                // Steps that advance less than 0.001 horizontally end the trace without adding a
                // final point, so the ray does not creep on forever.
                if (Math.Abs(deltaDist) >= 0.001)
                {
                    continue;
                }

                break;
            }
        }

        /// <summary>
        /// Edit profile command
        /// </summary>
        private RelayCommand editProfileCommand;

        /// <summary>
        /// Gets a command that edits the SVP profile
        /// </summary>
        public ICommand EditProfileCommand
        {
            get
            {
                return
                this.editProfileCommand
                ?? (this.editProfileCommand =
        new RelayCommand(param => this.EditProfile(), param => { return this.CanEditProfile(); }));
            }
        }

        /// <summary>
        /// Performs SVP editing
        /// </summary>
        private void EditProfile()
        {
            // Opens this same view model as a resizable 500×600 dialog.
            var dictionary = new Dictionary<string, object>
            {
                ["SizeToContent"] = global::System.Windows.SizeToContent.Manual,
                ["Width"] = 500,
                ["Height"] = 600,
                ["ResizeMode"] = ResizeMode.CanResize
            };

            DialogHelper.ShowDialog(this, settings: dictionary);
        }

        /// <summary>
        /// Determine whether this instance can edit the SVP
        /// </summary>
        /// <returns>returns true if this instance can edit the SVP</returns>
        public bool CanEditProfile()
        {
            return true;
        }

        /// <summary>
        /// Bin command
        /// </summary>
        private AsyncDelegateCommand binCommand;

        /// <summary>
        /// Gets a command that bins the SVP profile
        /// </summary>
        public ICommand BinCommand
        {
            get
            {
                return
                this.binCommand
                ?? (this.binCommand =
        new AsyncDelegateCommand(async () => await this.BinAsync(), () => this.CanBin()));
            }
        }

        /// <summary>
        /// Binning setup and binning
        /// </summary>
        /// <returns>a task to perform binning</returns>
        private async Task BinAsync()
        {
            var binningsSetupVM = new BinningSetupViewModel(DialogButtons.Ok | DialogButtons.Cancel | DialogButtons.Apply);
            // Binning runs only if the setup dialog returns true; Cancel or close returns false or
            // null.
            var result = DialogHelper.ShowDialog(binningsSetupVM);

            if (result.GetValueOrDefault())
            {
                using (var cancellationTokenSource = new System.Threading.CancellationTokenSource())
                {
                    var ct = cancellationTokenSource.Token;
                    var cancelCmd = new CancelCommand(cancellationTokenSource);

                    var progressVM = new ProgressDialogViewModel(ct, cancelCmd)
                    {
                        DisplayName = "Bin Profile"
                    };

                    try
                    {
                        var windowMgr = global::Caliburn.Micro.IoC.Get<global::Caliburn.Micro.IWindowManager>();
                        // The progress window is shown without blocking, so binning continues
                        // while it is open.
                        global::System.Windows.Application.Current.Dispatcher.InvokeIfRequired(
                            () =>
                                {
                                    windowMgr.ShowWindow(
                                        progressVM,
                                        settings: new Dictionary<string, object>
                                        {
                                            ["ShowInTaskbar"] =
                                            false,
                                            ["ResizeMode"] =
                                            ResizeMode.NoResize
                                        });
                                });

                        progressVM.Progress.Report("Starting Binning Algorithm");
                        SoundVelocityProfile binnedProfile = null;

                        // Pressure mode bins by BinningInterval, otherwise by BinningDepth. The
                        // result is stored as a new profile, and the current one is left
                        // unchanged.
                        if (binningsSetupVM.IsPressure)
                        {
                            binnedProfile = SoundVelocityBinningService.ApplyBinning(
                                this.SoundVelocityProfile,
                                binningsSetupVM.BinningInterval);
                        }
                        else
                        {
                            binnedProfile = SoundVelocityBinningService.ApplyBinning(
                                this.SoundVelocityProfile,
                                binningsSetupVM.BinningDepth);
                        }

                        progressVM.Progress.Report("Binning Process Complete - saving to database");
                        await this.service.AddSoundVelocityProfileAsync(binnedProfile);
                    }
                    catch (Exception e)
                    {
                        global::System.Diagnostics.Trace.WriteLine(
                            "Failed to bin Sound Velocity Profile" + e.Message);
                    }
                    finally
                    {
                        // The progress window is always closed, including when binning or saving
                        // fails; failures are only traced.
                        progressVM.Progress.Report("Complete");
                        progressVM.TryClose();
                    }
                }
            }
        }

        /// <summary>
        /// Validate BinningSetup
        /// </summary>
        /// <returns>true if valid BinningSetup</returns>
        public bool CanBin()
        {
            return true;
        }

        /// <summary>
        /// Diagnostic error when invalid
        /// </summary>
        public string Error
        {
            get
            {
                throw new NotImplementedException("Validation Error");
            }
        }

        /// <summary>
        /// Backing field for invalid data check
        /// </summary>
        private bool error;

        /// <summary>
        /// Test for invalid data
        /// </summary>
        /// <returns>true if data is invalid</returns>
        public bool IsError()
        {
            return this.error;
        }

        /// <summary>
        /// Backing field for tracking invalid data
        /// </summary>
        private PropertyFields propertyError;

        /// <summary>
        /// Tests for vaild data and sets property text
        /// </summary>
        /// <param name="property">string property with text</param>
        /// <returns>null if no error or property</returns>
        public string this[string property]
        {
            get
            {
                string result = null;
                if (property == "Name")
                {
                    if (string.IsNullOrEmpty(this.Name))
                    {
                        result = "Name cannot be empty!";
                        this.propertyError |= PropertyFields.Name;
                    }
                    else
                    {
                        this.propertyError &= ~(PropertyFields.Name);
                    }
                }

                // The error flag is recomputed each time WPF queries a property, so IsError
                // reflects the last validation of Name.
                this.error = this.propertyError > 0;

                return result;
            }
        }

        [Flags]
        private enum PropertyFields
        {
            Name = 1
        }

        /// <summary>
        /// Determine if sound velocity can be removed from the SVP
        /// </summary>
        /// <returns>returns true if sound velocity can be removed from SVP</returns>
        public bool CanRemove()
        {
            // Always returning false keeps the shared Delete button disabled. Remove also assumes
            // SelectedSoundVelocities is not null.
            return false;
        }

        /// <summary>
        /// Removes sound velocity from a SVP
        /// </summary>
        public void Remove()
        {
            // The selection is copied with ToArray before rows are removed, because the bound
            // selection can change as the collection changes.
            foreach (var sv in this.SelectedSoundVelocities.ToArray())
            {
                this.SoundVelocityProfileVM.Remove(sv);
            }

            this.addedOrDeleted = true;
        }

        /// <summary>
        /// Determine if sound velocity can be added to the SVP
        /// </summary>
        /// <returns>returns true if sound velocity can be added to SVP</returns>
        public bool CanAdd()
        {
            return true;
        }

        /// <summary>
        /// Adds sound velocity to a SVP
        /// </summary>
        public void Add()
        {
            var sv = new SoundVelocity();
            // A new row copies the velocity and depth of the last sample in the saved profile, not
            // the last row in the grid. With an empty profile it keeps the defaults of
            // SoundVelocity.
            if (this.soundVelocityProfile.Any())
            {
                var lastSv = this.soundVelocityProfile.Last();
                sv.Velocity = new Speed(lastSv.Velocity);
                sv.Depth = new Length(lastSv.Depth);
            }

            this.SoundVelocityProfileVM.Add(
                new SoundVelocityViewModel(sv, this.soundVelocityProfile) { SaveOnDeactivate = true });

            this.addedOrDeleted = true;
        }

        /// <summary>
        /// Gets or sets a ViewModel for Add/Remove Buttons
        /// </summary>
        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; set; }
        
        /// <summary>
        /// Check depth command
        /// </summary>
        private RelayCommand checkDepthsCommand;

        /// <summary>
        /// Gets a command that checks the depths of the SVP profile
        /// </summary>
        public ICommand CheckDepthsCommand
        {
            get
            {
                return
                this.checkDepthsCommand
                ?? (this.checkDepthsCommand =
        new RelayCommand(param => this.CheckDepths(), param => { return this.CanCheckDepths(); }));
            }
        }

        /// <summary>
        /// Performs check depths
        /// </summary>
        private void CheckDepths()
        {
            var vm = new SoundVelocityVerificationViewModel(this.soundVelocityProfile);

            DialogHelper.ShowDialog(vm);
        }

        /// <summary>
        /// Determine whether this instance can perform depth checking
        /// </summary>
        /// <returns>returns true if this instance can perform depth checking</returns>
        public bool CanCheckDepths()
        {
            // Depth checking needs a valid pressure and density on every sample. For an empty
            // profile All returns true.
            return this.SoundVelocityProfile.All(
                s => s.Pressure.IsValid && s.Density.IsValid);
        }

        /// <summary>
        /// Insert command
        /// </summary>
        private RelayCommand insertCommand;

        /// <summary>
        /// Gets a command that inserts into the SVP profile
        /// </summary>
        public ICommand InsertCommand
        {
            get
            {
                return
                this.insertCommand
                ?? (this.insertCommand =
        new RelayCommand(param => this.Insert(), param => { return this.CanInsert(); }));
            }
        }

        /// <summary>
        /// Insert a SoundVelocityViewModel into the SVP profile
        /// </summary>
        private void Insert()
        {
            var sv = new SoundVelocity();
            if (this.soundVelocityProfile.Any())
            {
                var lastSv = this.soundVelocityProfile.Last();
                sv.Velocity = new Speed(lastSv.Velocity);
                sv.Depth = new Length(lastSv.Depth);
            }

            // The row is inserted at SelectedIndex, which must be at most the row count; CanInsert
            // checks only that it is not negative.
            this.SoundVelocityProfileVM.Insert(
                this.SelectedIndex,
                new SoundVelocityViewModel(sv, this.soundVelocityProfile) { SaveOnDeactivate = true });

            this.addedOrDeleted = true;
        }

        /// <summary>
        /// Determine whether this instance can insert a SoundVelocityViewModel into the SVP
        /// </summary>
        /// <returns>returns true if this instance can insert into SoundVelocityProfile</returns>
        public bool CanInsert()
        {
            return this.SelectedIndex >= 0;
        }

        /// <summary>
        /// Accept command
        /// </summary>
        private RelayCommand acceptCommand;

        /// <summary>
        /// Gets a command that accepts the selected sound velocities
        /// </summary>
        public ICommand AcceptCommand
        {
            get
            {
                return
                this.acceptCommand
                ?? (this.acceptCommand =
        new RelayCommand(param => this.Accept(), param => { return this.CanAccept(); }));
            }
        }

        /// <summary>
        /// Accept a SoundVelocityViewModel
        /// </summary>
        private void Accept()
        {
            // This changes IsUsed on the view models only; the averages change after the rows are
            // saved and the chart is refreshed.
            foreach (var svVM in this.SelectedSoundVelocities)
            {
                svVM.IsUsed = true;
            }
        }

        /// <summary>
        /// Determine whether this instance can Accept
        /// </summary>
        /// <returns>returns true if this instance can Accept</returns>
        public bool CanAccept()
        {
            if (this.SelectedSoundVelocities != null)
            {
                return this.SelectedSoundVelocities.Any(s => !s.IsUsed);
            }

            return false;
        }

        /// <summary>
        /// Reject command
        /// </summary>
        private RelayCommand rejectCommand;

        /// <summary>
        /// Gets a command that rejects the selected sound velocities
        /// </summary>
        public ICommand RejectCommand
        {
            get
            {
                return
                this.rejectCommand
                ?? (this.rejectCommand =
        new RelayCommand(param => this.Reject(), param => { return this.CanReject(); }));
            }
        }

        /// <summary>
        /// Reject a SoundVelocityViewModel
        /// </summary>
        private void Reject()
        {
            foreach (var svVM in this.SelectedSoundVelocities)
            {
                svVM.IsUsed = false;
            }
        }

        /// <summary>
        /// Determine whether this instance can Reject
        /// </summary>
        /// <returns>returns true if this instance can Reject</returns>
        public bool CanReject()
        {
            if (this.SelectedSoundVelocities != null)
            {
                return this.SelectedSoundVelocities.Any(s => s.IsUsed);
            }

            return false;
        }
    }
}
