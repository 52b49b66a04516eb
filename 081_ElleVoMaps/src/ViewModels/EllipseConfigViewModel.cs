/*
 * Holds editable copies of an EllipseConfig's color, fill, thickness and confidence level, plus a
 * DisplayScaleViewModel for its scale limits, so a dialog can change them and later save them into
 * the config or revert from it. The constructor builds ScaleVM first; assigning EllipseConfig then
 * calls RevertChanges, which loads the buffered fields from the config and resets ScaleVM.
 * HasChanges compares the buffered fields with the config, SaveChanges writes them back only when
 * something differs, and RevertChanges reloads them. IsVisible and Opacity live only on this
 * object and take no part in any of these three steps.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.ViewModel;

namespace ElleVo.Maps.ViewModels
{
    public class EllipseConfigViewModel : BindableObject
    {
        public EllipseConfigViewModel(EllipseConfig ellipseConfig)
        {
            if (ellipseConfig == null)
            {
                throw new ArgumentNullException();
            }

            // ScaleVM must exist before EllipseConfig is assigned below, because that setter calls
            // RevertChanges, which calls ScaleVM.RevertChanges; swapping the two lines would hit a
            // null ScaleVM.
            ScaleVM = new DisplayScaleViewModel(ellipseConfig.MapScaleDisplay);

            EllipseConfig = ellipseConfig;
        }

        public EllipseConfig EllipseConfig
        {
            get { return ellipseConfig; }
            // Assigning a different instance reloads every buffered value from it through
            // RevertChanges, while assigning the same instance does nothing.
            protected set
            {
                if (ellipseConfig != value)
                {
                    ellipseConfig = value;
                    RevertChanges();
                }
            }
        }

        public bool IsVisible
        {
            get => isVisible;
            set
            {
                if (value != isVisible)
                {
                    isVisible = value;
                    RaisePropertyChanged(nameof(IsVisible));
                }
            }
        }

        public Color Color
        {
            get => color;
            set
            {
                if (value != color)
                {
                    color = value;
                    RaisePropertyChanged(nameof(Color));
                }
            }
        }

        public Color Fill
        {
            get => fill;
            set
            {
                if (value != fill)
                {
                    fill = value;
                    RaisePropertyChanged(nameof(Fill));
                }
            }
        }

        public double Thickness
        {
            get => thickness;
            set
            {
                if (value != thickness)
                {
                    thickness = value;
                    RaisePropertyChanged(nameof(Thickness));
                }
            }
        }

        /// <summary>
        /// A new array is built on each read, offering the whole thicknesses 1 through 8.
        /// </summary>
        public IEnumerable<double> AvailableThicknesses => new[] { 1d, 2d, 3d, 4d, 5d, 6d, 7d, 8d };

        public double Opacity
        {
            get => opacity;
            set
            {
                if (value != opacity)
                {
                    // The stored value is clamped to 0..1, so setting 1.5 stores 1 and setting
                    // -0.2 stores 0.
                    opacity = MathHelpers.Clamp(value, 0, 1);
                    RaisePropertyChanged(nameof(Opacity));
                }
            }
        }

        /// <summary>
        /// Each option pairs a ConfidenceLevel with a string, taken from
        /// ConfidenceLevels.TwoDConfidenceLevelOptions.
        /// </summary>
        public IEnumerable<Tuple<ConfidenceLevel, string>> AvailableErrorEllipseScaleFactors => ConfidenceLevels.TwoDConfidenceLevelOptions;

        public ConfidenceLevel ConfidenceLevel
        {
            get => confidenceLevel;
            set
            {
                if (value != confidenceLevel)
                {
                    confidenceLevel = value;
                    RaisePropertyChanged(nameof(ConfidenceLevel));
                }
            }
        }

        public DisplayScaleViewModel ScaleVM { get; set; }

        /// <summary>
        /// Copies only Color, Fill, Thickness and ConfidenceLevel; IsVisible and Opacity keep their
        /// own values. ScaleVM takes the source's scale limits.
        /// </summary>
        public void AssignFrom(EllipseConfigViewModel source)
        {
            Color = source.Color;
            Fill = source.Fill;
            Thickness = source.Thickness;
            ConfidenceLevel = source.ConfidenceLevel;
            ScaleVM.MinimumScale = source.ScaleVM.MinimumScale;
            ScaleVM.MaximumScale = source.ScaleVM.MaximumScale;
        }

        /// <summary>
        /// True when any of the four buffered values differs from the config or ScaleVM reports
        /// changes; IsVisible and Opacity are not compared.
        /// </summary>
        public bool HasChanges()
        {
            return ellipseConfig.Color != color ||
                   ellipseConfig.Fill != fill ||
                   ellipseConfig.Thickness != thickness ||
                   ellipseConfig.ConfidenceLevel != ConfidenceLevel ||
                   ScaleVM.HasChanges();
        }

        /// <summary>
        /// Returns before touching anything when nothing differs; otherwise ScaleVM saves first,
        /// then the four buffered values are copied onto the config.
        /// </summary>
        public void SaveChanges()
        {
            if (!HasChanges()) return;

            ScaleVM.SaveChanges();
            ellipseConfig.Color = color;
            ellipseConfig.Fill = fill;
            ellipseConfig.Thickness = thickness;
            ellipseConfig.ConfidenceLevel = ConfidenceLevel;
        }

        /// <summary>
        /// Goes through the public setters, so each value that differs from the current one raises
        /// PropertyChanged and bound controls refresh.
        /// </summary>
        public void RevertChanges()
        {
            Color = ellipseConfig.Color;
            Fill = ellipseConfig.Fill;
            Thickness = ellipseConfig.Thickness;
            ConfidenceLevel = ellipseConfig.ConfidenceLevel;
            ScaleVM.RevertChanges();
        }

        private EllipseConfig ellipseConfig;
        private bool isVisible;
        private Color color;
        private Color fill;
        private double thickness;
        private double opacity;
        private ConfidenceLevel confidenceLevel;
    }
}
