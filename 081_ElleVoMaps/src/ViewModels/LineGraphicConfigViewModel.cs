/*
 * Binds a LineGraphicConfig's visibility, scale limits, opacity, color, thickness and dash
 * pattern, writing each change straight into the config. Setters skip the write and the
 * notification when the value matches, comparing doubles through EQ with 0.01. The dash pattern is
 * presented as one of the system dash collections: the getter finds the entry whose values match
 * the config's array, and the setter stores an array built from the chosen collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.ViewModel;

namespace ElleVo.Maps.ViewModels
{
    public class LineGraphicConfigViewModel : BindableObject
    {
        public LineGraphicConfigViewModel(LineGraphicConfig config)
        {
            // A null config throws with the parameter name, so the properties never null-check
            // Config.
            Config = config ?? throw new ArgumentNullException(nameof(config));
        }

        public LineGraphicConfig Config { get; }

        public bool IsVisible
        {
            get => Config.IsVisible;
            set
            {
                if (value == Config.IsVisible) return;

                Config.IsVisible = value;
                NotifyOfPropertyChange(nameof(IsVisible));
            }
        }

        public double MinimumScale
        {
            get => Config.MinimumScale;
            set
            {
                if (value.EQ(Config.MinimumScale, 0.01)) return;

                Config.MinimumScale = value;
                NotifyOfPropertyChange(nameof(MinimumScale));
            }
        }

        public double MaximumScale
        {
            get => Config.MaximumScale;
            set
            {
                if (value.EQ(Config.MaximumScale, 0.01)) return;

                Config.MaximumScale = value;
                NotifyOfPropertyChange(nameof(MaximumScale));
            }
        }

        public double Opacity
        {
            get => Config.Opacity;
            set
            {
                if (value.EQ(Config.Opacity, 0.01)) return;

                // Only opacity is clamped, to 0..1; the scale limits and thickness are stored as
                // given.
                Config.Opacity = MathHelpers.Clamp(value, 0, 1);
                NotifyOfPropertyChange(nameof(Opacity));
            }
        }

        public Color Color
        {
            get => Config.Color;
            set
            {
                if (value == Config.Color) return;

                Config.Color = value;
                NotifyOfPropertyChange(nameof(Color));
            }
        }

        public double Thickness
        {
            get => Config.Thickness;
            set
            {
                if (value.EQ(Config.Thickness, 0.01)) return;

                Config.Thickness = value;
                NotifyOfPropertyChange(nameof(Thickness));
            }
        }

        /// <summary>
        /// A new collection holding the whole thicknesses 1 to 8 is built on each read.
        /// </summary>
        public ObservableCollection<double> AvailableThicknesses => new ObservableCollection<double> { 1d, 2d, 3d, 4d, 5d, 6d, 7d, 8d };

        public DoubleCollection DashArray
        {
            get
            {
                // SequenceEqual matches by element values, so the getter returns the matching
                // system collection itself; when the stored pattern matches none of them, the
                // solid dash collection is returned.
                return AvailableDashArrays
                           .FirstOrDefault(i => i.SequenceEqual(Config.DashArray))
                       ?? DashStyles.Solid.Dashes;
            }
            set
            {
                // The config receives a new array built from the chosen collection, and with no
                // equality check every assignment raises the notification.
                Config.DashArray = value.ToArray();
                NotifyOfPropertyChange(nameof(DashArray));
            }
        }

        /// <summary>
        /// Rebuilt from DoubleCollectionExtensions.SystemDashes on each read.
        /// </summary>
        public ObservableCollection<DoubleCollection> AvailableDashArrays =>
            new ObservableCollection<DoubleCollection>(DoubleCollectionExtensions.SystemDashes);
    }
}
