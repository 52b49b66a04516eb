/*
 * Presents one dynamic target's configuration for editing, with three measurement channels:
 * horizontal angle, vertical angle and slope distance. Each channel is set either to a real-time
 * data source or to a fixed value. Every property reads and writes straight through to the wrapped
 * DynamicTargetConfig, so there is no separate working copy to save. For each channel, a real-time
 * toggle, a source picker, a value editor and a display label all derive from the same pair of
 * config fields, the source Id and the source value. Their setters raise change notifications for
 * the sibling properties that read those fields, and the available sources come from the
 * RealTimeObservationService singleton.
 */
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations;
using ElleVo.Simulation.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Simulation.ViewModels
{
    internal class DynamicTargetViewModel : BindableObject
    {
        public DynamicTargetViewModel(DynamicTargetConfig dynamicTargetConfig)
        {
            DynamicTargetConfig = dynamicTargetConfig;
        }

        public DynamicTargetConfig DynamicTargetConfig { get; }

        public Guid Id => DynamicTargetConfig.Id;

        public string Code { get => DynamicTargetConfig.Code; set => DynamicTargetConfig.Code = value; }

        /// <summary>
        /// Re-queried from the service on every read, so the list reflects the sources present at
        /// that moment. The Selected...Source getters enumerate it again each time they run.
        /// </summary>
        public IEnumerable<DataSource<AngleObservation>> AngleSources => RealTimeObservationService.Instance.AllDataSourcesOfType<AngleObservation>();
        public IEnumerable<DataSource<DistanceObservation>> DistanceSources => RealTimeObservationService.Instance.AllDataSourcesOfType<DistanceObservation>();

        public bool IsHorizontalAngleSourceRealTime
        {
            // Real-time is inferred only from whether the config holds a source Id. Flipping this
            // flag therefore takes effect only through what the config's Set...Source overloads
            // store.
            get => DynamicTargetConfig.HorizontalAngleSourceId.HasValue;
            set
            {
                if (IsHorizontalAngleSourceRealTime == value)
                {
                    return;
                }

                // Turning real-time on selects the None source rather than a real one, leaving the
                // choice to the user. Turning it off writes an empty fixed angle. Both go through
                // the other properties' setters, so their own notifications fire too.
                if (value)
                {
                    SelectedHorizontalAngleSource = DataSource<AngleObservation>.None;
                }
                else
                {
                    HorizontalAngleValue = Common.Units.Angle.Empty;
                }

                // Raised last, after the config has been changed, so bound views re-read the flag
                // from the updated Id.
                NotifyOfPropertyChange();
            }
        }

        public string DisplayHorizontalAngleSource
        {
            get
            {
                // A stored fixed value takes precedence and is shown formatted as an angle string.
                // Otherwise the label is the selected source's Path, which is the None source's
                // path when no source resolves.
                if (DynamicTargetConfig.HorizontalAngleSourceValue.HasValue)
                {
                    return DynamicTargetConfig.HorizontalAngleSourceValue.Value.ToDisplayAngleString();
                }
                return SelectedHorizontalAngleSource.Path;
            }
        }

        public Common.Units.Angle HorizontalAngleValue
        {
            // An unset value reads as Angle.Empty, so the editor never receives null.
            get => DynamicTargetConfig.HorizontalAngleSourceValue ?? Common.Units.Angle.Empty;
            set
            {
                // Compares against the nullable config value. An equal value returns early without
                // touching the config or raising notifications.
                if (value == DynamicTargetConfig.HorizontalAngleSourceValue)
                {
                    return;
                }

                DynamicTargetConfig.SetHorizontalAngleSource(value);
                NotifyOfPropertyChange();
                // The display label reads the same config field, so it is refreshed too.
                NotifyOfPropertyChange(nameof(DisplayHorizontalAngleSource));
            }
        }

        public DataSource SelectedHorizontalAngleSource
        {
            get
            {
                // No Id means this is a fixed-value channel, reported as the None source.
                if (!DynamicTargetConfig.HorizontalAngleSourceId.HasValue)
                {
                    return DataSource<AngleObservation>.None;
                }

                // An Id that matches none of the current angle sources also falls back to None
                // rather than null, so the display label can read its Path.
                return AngleSources.FirstOrDefault(i => i.Id == DynamicTargetConfig.HorizontalAngleSourceId) ?? DataSource<AngleObservation>.None;
            }
            set
            {
                // Only an angle data source is applied; a null or any other kind of source leaves
                // the config unchanged. The notifications below still fire, so the binding
                // re-reads and shows the stored selection again.
                if (value is DataSource<AngleObservation> dataSource)
                {
                    DynamicTargetConfig.SetHorizontalAngleSource(dataSource.Id);
                }

                NotifyOfPropertyChange(nameof(DisplayHorizontalAngleSource));
                NotifyOfPropertyChange(nameof(SelectedHorizontalAngleSource));
            }
        }

        /// <summary>
        /// Same scheme as the horizontal angle, bound to the config's vertical-angle Id and value.
        /// </summary>
        public bool IsVerticalAngleSourceRealTime
        {
            get => DynamicTargetConfig.VerticalAngleSourceId.HasValue;
            set
            {
                if (IsVerticalAngleSourceRealTime == value)
                {
                    return;
                }

                if (value)
                {
                    SelectedVerticalAngleSource = DataSource<AngleObservation>.None;
                }
                else
                {
                    VerticalAngleValue = Common.Units.Angle.Empty;
                }

                NotifyOfPropertyChange();
            }
        }

        public string DisplayVerticalAngleSource
        {
            get
            {
                if (DynamicTargetConfig.VerticalAngleSourceValue.HasValue)
                {
                    return DynamicTargetConfig.VerticalAngleSourceValue.Value.ToDisplayAngleString();
                }
                return SelectedVerticalAngleSource.Path;
            }
        }

        public Common.Units.Angle VerticalAngleValue
        {
            get => DynamicTargetConfig.VerticalAngleSourceValue ?? Common.Units.Angle.Empty;
            set
            {
                if (value == DynamicTargetConfig.VerticalAngleSourceValue)
                {
                    return;
                }

                DynamicTargetConfig.SetVerticalAngleSource(value);
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(nameof(DisplayVerticalAngleSource));
            }
        }

        public DataSource SelectedVerticalAngleSource
        {
            get
            {
                if (!DynamicTargetConfig.VerticalAngleSourceId.HasValue)
                {
                    return DataSource<AngleObservation>.None;
                }

                return AngleSources.FirstOrDefault(i => i.Id == DynamicTargetConfig.VerticalAngleSourceId) ?? DataSource<AngleObservation>.None;
            }
            set
            {
                // As with the horizontal picker, anything other than an angle source is ignored
                // apart from the notifications.
                if (value is DataSource<AngleObservation> dataSource)
                {
                    DynamicTargetConfig.SetVerticalAngleSource(dataSource.Id);
                }

                NotifyOfPropertyChange(nameof(DisplayVerticalAngleSource));
                NotifyOfPropertyChange(nameof(SelectedVerticalAngleSource));
            }
        }
        /// <summary>
        /// Slope distance follows the same scheme, but with distance sources, a Length value, and
        /// Length.Empty as the cleared value.
        /// </summary>
        public bool IsSlopeDistanceSourceRealTime
        {
            get => DynamicTargetConfig.SlopeDistanceSourceId.HasValue;
            set
            {
                if (IsSlopeDistanceSourceRealTime == value)
                {
                    return;
                }

                if (value)
                {
                    SelectedSlopeDistanceSource = DataSource<DistanceObservation>.None;
                }
                else
                {
                    SlopeDistanceValue = Common.Units.Length.Empty;
                }

                NotifyOfPropertyChange();
            }
        }

        public string DisplaySlopeDistanceSource
        {
            get
            {
                if (DynamicTargetConfig.SlopeDistanceSourceValue.HasValue)
                {
                    // Formatted as a distance string rather than an angle.
                    return DynamicTargetConfig.SlopeDistanceSourceValue.Value.ToDistanceString();
                }
                return SelectedSlopeDistanceSource.Path;
            }
        }

        public Common.Units.Length SlopeDistanceValue
        {
            get => DynamicTargetConfig.SlopeDistanceSourceValue ?? Common.Units.Length.Empty;
            set
            {
                if (value == DynamicTargetConfig.SlopeDistanceSourceValue)
                {
                    return;
                }

                DynamicTargetConfig.SetSlopeDistanceSource(value);
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(nameof(DisplaySlopeDistanceSource));
            }
        }

        public DataSource SelectedSlopeDistanceSource
        {
            get
            {
                if (!DynamicTargetConfig.SlopeDistanceSourceId.HasValue)
                {
                    return DataSource<DistanceObservation>.None;
                }

                // Looks only among distance sources, so an Id not found there resolves to None.
                return DistanceSources.FirstOrDefault(i => i.Id == DynamicTargetConfig.SlopeDistanceSourceId) ?? DataSource<DistanceObservation>.None;
            }
            set
            {
                if (value is DataSource<DistanceObservation> dataSource)
                {
                    DynamicTargetConfig.SetSlopeDistanceSource(dataSource.Id);
                }

                NotifyOfPropertyChange(nameof(DisplaySlopeDistanceSource));
                NotifyOfPropertyChange(nameof(SelectedSlopeDistanceSource));
            }
        }
    }
}
