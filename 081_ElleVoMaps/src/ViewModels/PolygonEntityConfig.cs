/*
 * Two bindable wrappers around a PolygonEntityConfig, covering visibility, opacity, colours,
 * outline thickness, dash pattern, text size and scale range. PolygonEntityConfigExViewModel
 * writes each change straight into the wrapped config. It ignores values that EQ treats as equal
 * to the current one within a per-property tolerance. PolygonEntityConfigViewModel edits a private
 * copy with exact comparisons. SaveChanges commits that copy, RevertChanges discards it, and
 * HasChanges reports pending edits. Both map the stored dash array onto the system dash list and
 * fall back to a solid line.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.ViewModel;

namespace ElleVo.Maps.ViewModels
{
    public class PolygonEntityConfigExViewModel : BindableObject
    {
        // ctor

        public PolygonEntityConfigExViewModel(PolygonEntityConfig polygonEntityConfig)
        {
            PolygonEntityConfig = polygonEntityConfig;
        }

        public PolygonEntityConfig PolygonEntityConfig { get; }

        public bool IsVisible
        {
            get => PolygonEntityConfig.IsVisible;
            set
            {
                if (value == PolygonEntityConfig.IsVisible)
                    return;

                PolygonEntityConfig.IsVisible = value;
                NotifyOfPropertyChange(nameof(IsVisible));
            }
        }

        public double Opacity
        {
            get => PolygonEntityConfig.Opacity;
            set
            {
                // Values within the 0.01 tolerance of the current opacity are ignored and raise no
                // notification. Accepted values are clamped, so 1.3 is stored as 1.0 and -0.2 as
                // 0.
                if (value.EQ(PolygonEntityConfig.Opacity, (RealExtensions.Epsilon)0.01))
                    return;

                PolygonEntityConfig.Opacity = value.Clamp(0d, 1d);
                NotifyOfPropertyChange(nameof(Opacity));
            }
        }

        public Color Fill
        {
            get => PolygonEntityConfig.Fill;
            set
            {
                if (value == PolygonEntityConfig.Fill)
                    return;

                PolygonEntityConfig.Fill = value;
                NotifyOfPropertyChange(nameof(Fill));
            }
        }

        public Color Stroke
        {
            get => PolygonEntityConfig.Stroke;
            set
            {
                if (value == PolygonEntityConfig.Stroke)
                    return;

                PolygonEntityConfig.Stroke = value;
                NotifyOfPropertyChange(nameof(Stroke));
            }
        }

        public double Thickness
        {
            get => PolygonEntityConfig.Thickness;
            set
            {
                // Same 0.01 tolerance as Opacity, but thickness is stored without clamping.
                if (value.EQ(PolygonEntityConfig.Thickness, (RealExtensions.Epsilon)0.01))
                    return;

                PolygonEntityConfig.Thickness = value;
                NotifyOfPropertyChange(nameof(Thickness));
            }
        }

        public ObservableCollection<double> AvailableThicknesses
        {
            get
            {
                // A new collection holding thicknesses 1 through 8 is built on every read.
                return new ObservableCollection<double>
                {
                    1, 2, 3, 4, 5, 6, 7, 8
                };
            }
        }

        public DoubleCollection DashArray
        {
            // The stored array is matched by value against the system dash patterns. When nothing
            // matches, the getter returns the dashes of DashStyles.Solid, which WPF defines as
            // empty, rather than the stored values.
            get => AvailableDashArrays.FirstOrDefault(i => i.SequenceEqual(PolygonEntityConfig.DashArray)) ?? DashStyles.Solid.Dashes;
            set
            {
                // No equality check here, so every assignment stores a copied array and notifies;
                // a null value makes ToArray throw.
                PolygonEntityConfig.DashArray = value.ToArray();
                NotifyOfPropertyChange(nameof(DashArray));
            }
        }

        public ObservableCollection<DoubleCollection> AvailableDashArrays
        {
            // A new collection is built from SystemDashes on every read, including each DashArray
            // lookup.
            get => new ObservableCollection<DoubleCollection>(DoubleCollectionExtensions.SystemDashes);
        }

        #region Text Properties

        public double EmSize
        {
            get => PolygonEntityConfig.EmSize;
            set
            {
                // EmSize uses a coarser tolerance of 0.1, so changes within that step of the
                // current size are ignored.
                if (value.EQ(PolygonEntityConfig.EmSize, (RealExtensions.Epsilon)0.1))
                    return;

                PolygonEntityConfig.EmSize = value;
                NotifyOfPropertyChange(nameof(EmSize));
            }
        }

        public double MinimumScale
        {
            get => PolygonEntityConfig.MinimumScale;
            set
            {
                // Both scale limits use the 0.01 tolerance.
                if (value.EQ(PolygonEntityConfig.MinimumScale, (RealExtensions.Epsilon)0.01))
                    return;

                PolygonEntityConfig.MinimumScale = value;
                NotifyOfPropertyChange(nameof(MinimumScale));
            }
        }

        public double MaximumScale
        {
            get => PolygonEntityConfig.MaximumScale;
            set
            {
                if (value.EQ(PolygonEntityConfig.MaximumScale, (RealExtensions.Epsilon)0.01))
                    return;

                PolygonEntityConfig.MaximumScale = value;
                NotifyOfPropertyChange(nameof(MaximumScale));
            }
        }

        #endregion
    }

    internal class PolygonEntityConfigViewModel : BindableObject
    {
        /// <summary>
        /// Working copy created by RevertChanges; the properties below read and write it, not
        /// PolygonEntityConfig.
        /// </summary>
        private PolygonEntityConfig local;

        public PolygonEntityConfigViewModel(PolygonEntityConfig polygonEntityConfig)
        {
            PolygonEntityConfig = polygonEntityConfig;

            // Must run after PolygonEntityConfig is assigned, since it copies that config into
            // local.
            RevertChanges();
        }

        public PolygonEntityConfig PolygonEntityConfig { get; private set; }

        public bool IsVisible
        {
            get => local.IsVisible;
            set
            {
                if (value != local.IsVisible)
                {
                    local.IsVisible = value;
                    RaisePropertyChanged(nameof(IsVisible));
                }
            }
        }

        public double Opacity
        {
            get => local.Opacity;
            set
            {
                // The check uses the unclamped value. With local at 1.0, setting 1.5 passes the
                // check, stores 1.0 again and still raises a notification.
                if (value != local.Opacity)
                {
                    local.Opacity = value.Clamp(0d, 1d);
                    RaisePropertyChanged(nameof(Opacity));
                }
            }
        }

        public Color Fill
        {
            get => local.Fill;
            set
            {
                if (value != local.Fill)
                {
                    local.Fill = value;
                    RaisePropertyChanged(nameof(Fill));
                }
            }
        }

        public Color Stroke
        {
            get => local.Stroke;
            set
            {
                if (value != local.Stroke)
                {
                    local.Stroke = value;
                    RaisePropertyChanged(nameof(Stroke));
                }
            }
        }

        public double Thickness
        {
            get => local.Thickness;
            set
            {
                if (value != local.Thickness)
                {
                    local.Thickness = value;
                    RaisePropertyChanged(nameof(Thickness));
                }
            }
        }

        public DoubleCollection DashArray
        {
            // Same value lookup and solid fallback as in the pass-through class, but read from the
            // working copy.
            get => AvailableDashArrays.FirstOrDefault(i => i.SequenceEqual(local.DashArray)) ?? DashStyles.Solid.Dashes;
            set
            {
                local.DashArray = value.ToArray();
                NotifyOfPropertyChange(nameof(DashArray));
            }
        }

        public ObservableCollection<DoubleCollection> AvailableDashArrays
        {
            get => new ObservableCollection<DoubleCollection>(DoubleCollectionExtensions.SystemDashes);
        }

        #region Text Properties

        public double EmSize
        {
            get => local.EmSize;
            set
            {
                if (value != local.EmSize)
                {
                    local.EmSize = value;
                    RaisePropertyChanged(nameof(EmSize));
                }
            }
        }

        #endregion

        public bool HasChanges()
        {
            // True when GeometryGraphicsConfig-style Equals finds the wrapped config and the
            // working copy different.
            return PolygonEntityConfig.Equals(local) == false;
        }

        public void SaveChanges()
        {
            // The wrapped reference becomes AssignFrom's return value; local is kept, so later
            // edits continue from the saved state.
            PolygonEntityConfig = PolygonEntityConfig.AssignFrom(local);
        }

        public void RevertChanges()
        {
            // Replaces the working copy with a fresh copy of the wrapped config; no notifications
            // are raised.
            local = new PolygonEntityConfig(PolygonEntityConfig);
        }
    }
}
