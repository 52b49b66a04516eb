/*
 * Lets the user edit a Map's display settings while the edits are applied to the Map as they are
 * made. Most properties read and write the Map directly: centering, track items, rotation, heading
 * source, background, grid, scale bar, north arrow, route and ruler. Their setters re-raise change
 * notifications for the flags derived from them, so paired radio-button bindings stay in step.
 * Only two values are cached here: the projected window centre and the chosen heading source. Both
 * are seeded in the constructor and written back to Map.WindowCenter and
 * Map.RotationHeadingDataSourceId. Saving calls Map.SaveConfig, and RevertChanges is empty, so
 * nothing undoes edits already pushed to the Map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Maps.LocalizedResources;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NavViewCore.Observations;
using System.Windows.Input;
using System.Windows.Media;

namespace ElleVo.Maps.ViewModels
{
	public sealed class ConfigureMapViewModel : SaveableScreen
	{
		#region Constructors

		public ConfigureMapViewModel(Map map)
            : base(DialogButtons.OK | DialogButtons.Cancel)
		{
			DisplayName = Strings.ConfigureMap;
			// Replaces the OK | Cancel set passed to the base constructor, leaving only OK.
			DialogButtons = DialogButtons.OK;
			Map = map;

            // Seeds the cached projected centre from the current window centre, so Projected2D
            // shows the map's position before any edit.
            projected2D = Projection.UnprojectProjected2DFromMap(map.WindowCenter);
            // Matches the stored id against the None entry and every heading source the service
            // lists. Any unmatched id falls back to None.
            headingDataSource = HeadingObservationItems.FirstOrDefault(i => i.Id == map.RotationHeadingDataSourceId) ?? DataSource<HeadingObservation>.None;
            // Every LengthUnit value is offered, in enum order; the same applies to the ruler
            // options on the next line.
            AvailableLengthUnits = new BindableCollection<LengthUnit>(Enum.GetValues(typeof(LengthUnit)).Cast<LengthUnit>());
            AvailableRulerOptions = new BindableCollection<RulerUnitDisplayOption>(Enum.GetValues(typeof(RulerUnitDisplayOption)).Cast<RulerUnitDisplayOption>());
        }

		#endregion

		#region Public Properties

		public Map Map { get; }

        public IEnumerable<MapEntityHierarchy> MapEntityHierarchyItems => Map.MapEntityHierarchyItems;

        public MapEntity PrimaryTrackItem
		{
			get => Map.TrackItem;
			// Does nothing when the item is unchanged. With Fixed centering, a non-null item moves
			// the window centre to its origin; null leaves the centre where it is.
			set
			{
				if (value == Map.TrackItem)
					return;

                Map.TrackItem = value;

                if (Map.IsFixed && value != null)
                    Map.WindowCenter = value.Origin;

				NotifyOfPropertyChange(nameof(PrimaryTrackItem));
				// PrimaryTrackItemName is derived from the track item, so it is notified too.
				NotifyOfPropertyChange(nameof(PrimaryTrackItemName));
			}
		}

		/// <summary>
		/// Shows "Not selected" when there is no track item or the item has no UniqueName.
		/// </summary>
		public string PrimaryTrackItemName => Map.TrackItem?.UniqueName != null ? Map.TrackItem.UniqueName.Name : "Not selected";

        public MapEntity SecondaryTrackItem
        {
            get => Map.SecondaryTrackItem;
            // Follows the same rules as PrimaryTrackItem, but for the Map's secondary track item.
            set
            {
                if (value == Map.SecondaryTrackItem)
                    return;

                Map.SecondaryTrackItem = value;

                if (Map.IsFixed && value != null)
                    Map.WindowCenter = value.Origin;

                NotifyOfPropertyChange(nameof(SecondaryTrackItem));
                NotifyOfPropertyChange(nameof(SecondaryTrackItemName));
            }
        }

        public string SecondaryTrackItemName => Map.SecondaryTrackItem?.UniqueName != null ? Map.SecondaryTrackItem.UniqueName.Name : "Not selected";

        public Projected2D Projected2D
        {
            get { return projected2D; }
            // An invalid value is dropped without notification. A valid one is projected into map
            // coordinates and becomes the window centre.
            set
            {
                if (!value.IsValid)
                    return;

                projected2D = value;
                Map.WindowCenter = Projection.ProjectToMap(projected2D);
                NotifyOfPropertyChange(nameof(Projected2D));
            }
        }

        public CenteringOption CenteringOption
		{
			get => Map.CenteringOption;
			// Every flag computed from the centering option is notified, along with
			// MapEntityHierarchyItems, so bindings re-read them after a change.
			set
			{
				if (value == Map.CenteringOption)
					return;

				Map.CenteringOption = value;

				NotifyOfPropertyChange(nameof(CenteringOption));
				NotifyOfPropertyChange(nameof(IsFixed));
				NotifyOfPropertyChange(nameof(IsNotFixed));
				NotifyOfPropertyChange(nameof(IsCenter));
				NotifyOfPropertyChange(nameof(IsFollow));
                NotifyOfPropertyChange(nameof(MapEntityHierarchyItems));
            }
		}

		/// <summary>
		/// Pairs each option with a display label; here each label is the enum name.
		/// </summary>
		public IEnumerable<Tuple<CenteringOption, string>> CenteringOptions
		{
			get
			{
				yield return Tuple.Create(CenteringOption.Fixed, nameof(CenteringOption.Fixed));
				yield return Tuple.Create(CenteringOption.Follow, nameof(CenteringOption.Follow));
				yield return Tuple.Create(CenteringOption.Center, nameof(CenteringOption.Center));
			}
		}

		public bool IsFixed
		{
			get => Map.CenteringOption == CenteringOption.Fixed;
			// Works like a radio button: false is ignored and only true selects Fixed. Unchecking
			// one option therefore never leaves the centering unset.
			set
			{
				if (value)
					CenteringOption = CenteringOption.Fixed;
			}
		}

		/// <summary>
		/// Raised from the CenteringOption setter along with IsFixed.
		/// </summary>
		public bool IsNotFixed => !IsFixed;

		public bool IsCenter
		{
			get => Map.CenteringOption == CenteringOption.Center;
			set
			{
				if (value)
					CenteringOption = CenteringOption.Center;
			}
		}

		public bool IsFollow
		{
			get => Map.CenteringOption == CenteringOption.Follow;
			set
			{
				if (value)
					CenteringOption = CenteringOption.Follow;
			}
		}
        
        /// <summary>
        /// Offers only Fixed and Follow for rotation.
        /// </summary>
        public IEnumerable<Tuple<RotationOption, string>> RotationOptions
        {
            get
            {
                yield return Tuple.Create(RotationOption.Fixed, nameof(RotationOption.Fixed));
                yield return Tuple.Create(RotationOption.Follow, nameof(RotationOption.Follow));
            }
        }

	    public RotationOption RotationOption
	    {
	        get => Map.RotationOption;
	        // Notifies both rotation flags, because each is computed from this value.
	        set
	        {
	            if (Map.RotationOption == value)
	                return;

	            Map.RotationOption = value;

	            NotifyOfPropertyChange(nameof(RotationOption));
	            NotifyOfPropertyChange(nameof(IsFixedRotation));
                NotifyOfPropertyChange(nameof(IsFollowRotation));
	        }
	    }

	    public bool IsFixedRotation
	    {
	        get => Map.RotationOption == RotationOption.Fixed;
	        // Only true changes the option; false is ignored, as with the centering flags.
	        set
	        {
	            if (value)
	                RotationOption = RotationOption.Fixed;
	        }
	    }

        public bool IsFollowRotation
        {
            get => Map.RotationOption == RotationOption.Follow;
            set
            {
                if (value)
                    RotationOption = RotationOption.Follow;
            }
        }

        /// <summary>
        /// Passes straight through to the Map and raises no notification.
        /// </summary>
        public Angle FixedRotation { get => Map.FixedRotation; set => Map.FixedRotation = value; }

	    public IEnumerable<DataSource> HeadingObservationItems
	    {
	        // None always comes first, followed by every heading source in the real-time service.
	        // The list is rebuilt on each read, so it picks up sources added later.
	        get
	        {
	            yield return DataSource<HeadingObservation>.None;

	            foreach (var item in RealTimeObservationService.Instance.AllDataSources.OfType<DataSource<HeadingObservation>>())
	                yield return item;
	        }
	    }

	    public DataSource HeadingDataSource
	    {
	        get => headingDataSource;
	        set
	        {
	            // Any value that is not a DataSource<HeadingObservation> is stored as null. A null
	            // source saves Guid.Empty as the Map's id.
	            if (value != headingDataSource)
	            {
                    headingDataSource = value as DataSource<HeadingObservation>;
                    Map.RotationHeadingDataSourceId = headingDataSource?.Id ?? Guid.Empty;
                    NotifyOfPropertyChange(nameof(HeadingDataSource));
                }
	        }
	    }

	    public Angle RotationTolerance
	    {
	        get => Map.RotationTolerance;
	        set => Map.RotationTolerance = value;
	    }

		public Color BackgroundColor
		{
			get => Map.ViewportBackground.Color;
			// Each set replaces the Map's brush with a new SolidColorBrush; no notification is
			// raised.
			set => Map.ViewportBackground = new SolidColorBrush(value);
		}

        public double BackgroundOpacity
        {
            get => Map.ViewportBackgroundOpacity;
            set => Map.ViewportBackgroundOpacity = value;
        }

		public Color GridColor
		{
            get => Map.GridStroke.Color;
			set
			{
				// The colour is compared first, so setting the same colour creates no brush and
				// sends no notification.
				if (Map.GridStroke.Color == value)
					return;

				Map.GridStroke = new SolidColorBrush(value);
				NotifyOfPropertyChange(nameof(GridColor));
			}
		}

		public MapGridDisplayType MapGridDisplayType
		{
			get => Map.GridDisplayType;
			set => Map.GridDisplayType = value;
		}

		/// <summary>
		/// The None label is the enum name, and the other four have readable labels.
		/// </summary>
		public IEnumerable<Tuple<MapGridDisplayType, string>> MapGridDisplayTypeOptions
		{
			get
			{
				yield return Tuple.Create(MapGridDisplayType.None, nameof(MapGridDisplayType.None));
				yield return Tuple.Create(MapGridDisplayType.Projected, "Projected Lines");
				yield return Tuple.Create(MapGridDisplayType.ProjectedTick, "Projected Ticks");
                yield return Tuple.Create(MapGridDisplayType.Geographic, "Geographic Lines");
                yield return Tuple.Create(MapGridDisplayType.GeographicTick, "Geographic Ticks");
            }
		}

		public IEnumerable<Tuple<MapGridDisplayLevel, string>> MapGridDisplayLevelOptions
		{
			get
			{
                yield return Tuple.Create(MapGridDisplayLevel.Back, nameof(MapGridDisplayLevel.Back));
                yield return Tuple.Create(MapGridDisplayLevel.Front, nameof(MapGridDisplayLevel.Front));
			}
		}

		public MapGridDisplayLevel MapGridDisplayLevel
		{
            get => Map.GridDisplayLevel;
            set => Map.GridDisplayLevel = value;
		}

		public bool DisplayScaleBar
		{
			get => Map.DisplayScaleBar;
			set => Map.DisplayScaleBar = value;
		}

        public bool DisplayNorthArrow
        {
            get => Map.DisplayNorthArrow;
            set => Map.DisplayNorthArrow = value;
        }

		public bool UseGuidanceRoute
		{
            get => Map.UseGuidanceRoute;
            // Writes and notifies even when the value is unchanged.
            set
			{
                Map.UseGuidanceRoute = value;
				NotifyOfPropertyChange(nameof(UseGuidanceRoute));
			}
		}

	    public IEnumerable<IGuidanceRoute> AvailableRoutes
	    {
	        // Asks the IoC container for the guidance object service on every read and returns
	        // each route among its items.
	        get
	        {
				var guidanceObjectService = IoC.Get<IGuidanceObjectService>();
				return guidanceObjectService.AllItems.OfType<IGuidanceRoute>();
			}
	    }

	    public IGuidanceRoute SelectedRoute
	    {
	        get => Map.GuidanceRoute;
	        set
	        {
                Map.GuidanceRoute = value;
				NotifyOfPropertyChange(nameof(SelectedRoute));
			}
	    }

        public BindableCollection<RulerUnitDisplayOption> AvailableRulerOptions { get; }

        public BindableCollection<LengthUnit> AvailableLengthUnits { get; }

        public LengthUnit RulerCustomUnit
	    {
	        get => Map.RulerCustomUnit;
	        set
	        {
                Map.RulerCustomUnit = value;
	            NotifyOfPropertyChange(nameof(RulerCustomUnit));
	        }
	    }

        public RulerUnitDisplayOption RulerUnitDisplayOption
        {
            get => Map.RulerUnitDisplayOption;
            // IsDynamic and HasCustomUnit are computed from this option, so they are notified with
            // it.
            set
            {
                Map.RulerUnitDisplayOption = value;
                NotifyOfPropertyChange(nameof(IsDynamic));
                NotifyOfPropertyChange(nameof(HasCustomUnit));
                NotifyOfPropertyChange(nameof(RulerUnitDisplayOption));
            }
        }

        public bool IsDynamic => RulerUnitDisplayOption == RulerUnitDisplayOption.Dynamic;

        /// <summary>
        /// True for every option except Dynamic, so IsDynamic and HasCustomUnit are always
        /// opposites.
        /// </summary>
        public bool HasCustomUnit => RulerUnitDisplayOption != RulerUnitDisplayOption.Dynamic;

        public Length RulerDynamicThreshold
        {
            get => Map.RulerDynamicThreshold;
            set
            {
                // Clamps the threshold to between 1 m and 9,999,999,999 m. For example, 0.2 m is
                // stored as 1 m, while 500 m is kept as it is.
                Map.RulerDynamicThreshold = MathHelpers.Clamp(value, Length.FromMetres(1.0), Length.FromMetres(9999999999.0));
                NotifyOfPropertyChange(nameof(RulerDynamicThreshold));
            }
        }

        #endregion

        #region Commands

        public ICommand MoveToCommand
		{
			// The command is created on first use and reused afterwards; it can always execute. A
			// null parameter passes the cast and is ignored in OnMoveTo, but a parameter of any
			// other type makes the cast throw.
			get
			{
				if (moveToCommand == null)
				{
					moveToCommand = new RelayCommand(
							param => OnMoveTo((MapEntityHierarchy)param),
							param => true);
				}

				return moveToCommand;
			}
		}

		#endregion

		#region Method Overrides

		/// <summary>
		/// Empty override: the base implementation is not called when the screen deactivates.
		/// </summary>
		protected override void OnDeactivate(bool close) { }

        public override bool HasChanges()
        {
            // Always reports changes, so saving always goes ahead.
            return true;
        }

        public override void SaveChanges()
        {
            // Persists the Map's current state, which already holds every edit made here.
            Map.SaveConfig();
        }

        public override void RevertChanges()
        {
        }

		#endregion

		#region Command Handlers

		private void OnMoveTo(MapEntityHierarchy item)
		{
            if (item == null)
                return;

            MapEntity mapEntity = item.MapEntity;
            // Ignores entities whose origin has a NaN or exactly zero X or Y. For example, an
            // origin of (0, 500) does not move the map.
            if (mapEntity == null || double.IsNaN(mapEntity.Origin.X) || mapEntity.Origin.X == 0 || double.IsNaN(mapEntity.Origin.Y) || mapEntity.Origin.Y == 0) return;

            // Switching to Fixed through the IsFixed setter raises all the centering notifications
            // before the centre moves.
            IsFixed = true;
			Map.WindowCenter = mapEntity.Origin;
			// Writes the field directly, skipping the Projected2D setter, so the centre is not
			// projected back again. The view is then notified by hand.
			projected2D = Projection.UnprojectProjected2DFromMap(Map.WindowCenter);

			NotifyOfPropertyChange(nameof(Projected2D));
		}

		#endregion

		#region Private Fields

        /// <summary>
        /// The cached centre in projected coordinates. It is written by the constructor, the
        /// Projected2D setter and OnMoveTo.
        /// </summary>
        private Projected2D projected2D;
        /// <summary>
        /// Although typed as DataSource, it only ever holds a DataSource&lt;HeadingObservation&gt;
        /// or null.
        /// </summary>
        private DataSource headingDataSource;
		private RelayCommand moveToCommand;

		#endregion 
	}
}
