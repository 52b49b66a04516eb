/*
 * Exposes a PolylineGraphicConfig for binding: each line and text property reads and writes the
 * config directly and raises change notification only when the stored value changes. Doubles are
 * compared with RealExtensions.EQ and a 0.01 argument rather than exact equality, so whether a
 * small edit counts as a change is up to that comparison. The constructor also fills the option
 * lists that selectors use for thickness, dash pattern and text size.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.ViewModel;

namespace ElleVo.Maps.ViewModels
{
    public class PolylineGraphicConfigViewModel : BindableObject
    {
        /// <summary>
        /// A null config throws ArgumentNullException at once, so every property can use Config
        /// without checks.
        /// </summary>
        public PolylineGraphicConfigViewModel(PolylineGraphicConfig config)
        {
            Config = config ?? throw new ArgumentNullException(nameof(config));

            // The options are copied into new observable collections, so adding or removing items
            // here leaves the static sources unchanged.
            AvailableThicknesses = new ObservableCollection<double>(PolylineGraphicConfig.AvailableThicknesses);
            AvailableDashArrays = new ObservableCollection<DoubleCollection>(DoubleCollectionExtensions.SystemDashes);
            AvailableTextSizes = new ObservableCollection<int>(PolylineGraphicConfig.AvailableTextSizes);
        }

        /// <summary>
        /// The wrapped config is the only storage; other holders of the same instance see edits
        /// made here at once, but edits they make elsewhere raise no notification from this object.
        /// </summary>
        public PolylineGraphicConfig Config { get; }

        #region Line

        public bool ShowLine
        {
            get
            {
                return Config.ShowLine;
            }
            set
            {
                if (value == Config.ShowLine)
                    return;

                Config.ShowLine = value;
                NotifyOfPropertyChange(nameof(ShowLine));
            }
        }

        public double LineMinimumScale
        {
            get
            {
                return Config.LineMinimumScale;
            }
            set
            {
                // A value this comparison judges equal to the stored scale leaves the config
                // untouched and raises no notification; the same test guards every double property
                // below.
                if (RealExtensions.EQ(value, Config.LineMinimumScale, 0.01))
                    return;

                Config.LineMinimumScale = value;
                NotifyOfPropertyChange(nameof(LineMinimumScale));
            }
        }

        public double LineMaximumScale
        {
            get
            {
                return Config.LineMaximumScale;
            }
            set
            {
                if (RealExtensions.EQ(value, Config.LineMaximumScale, 0.01))
                    return;

                Config.LineMaximumScale = value;
                NotifyOfPropertyChange(nameof(LineMaximumScale));
            }
        }

        public Color LineColor
        {
            get
            {
                return Config.LineColor;
            }
            set
            {
                // Color is compared as a value, so a change in any channel, alpha included, counts
                // as a change.
                if (value == Config.LineColor)
                    return;

                Config.LineColor = value;
                NotifyOfPropertyChange(nameof(LineColor));
            }
        }

        public double LineThickness
        {
            get
            {
                return Config.LineThickness;
            }
            set
            {
                if (RealExtensions.EQ(value, Config.LineThickness, 0.01))
                    return;

                Config.LineThickness = value;
                NotifyOfPropertyChange(nameof(LineThickness));
            }
        }

        public ObservableCollection<double> AvailableThicknesses { get; }

        public DoubleCollection LineDashArray
        {
            // Returns the entry of AvailableDashArrays whose elements match the stored pattern, so
            // a selector comparing items finds one of its own instances; a pattern with no match
            // falls back to the solid style's dashes.
            get => AvailableDashArrays.FirstOrDefault(i => i.SequenceEqual(Config.LineDashArray)) ?? DashStyles.Solid.Dashes;
            // There is no equality test here: each set copies the collection into an array in
            // Config and notifies.
            set
            {
                Config.LineDashArray = value.ToArray();
                NotifyOfPropertyChange(nameof(LineDashArray));
            }
        }

        public ObservableCollection<DoubleCollection> AvailableDashArrays { get; }

        public bool ShowDirection
        {
            get
            {
                return Config.ShowDirection;
            }
            set
            {
                if (value == Config.ShowDirection)
                    return;

                Config.ShowDirection = value;
                NotifyOfPropertyChange(nameof(ShowDirection));
            }
        }

        public int DirectionSizePix
        {
            get
            {
                return Config.DirectionSizePix;
            }
            set
            {
                if (value == Config.DirectionSizePix)
                    return;

                Config.DirectionSizePix = value;
                NotifyOfPropertyChange(nameof(DirectionSizePix));
            }
        }

        #endregion Line

        #region Text

        public bool ShowText
        {
            get
            {
                return Config.ShowText;
            }
            set
            {
                if (value == Config.ShowText)
                    return;

                Config.ShowText = value;
                NotifyOfPropertyChange(nameof(ShowText));
            }
        }

        public Color TextColor
        {
            get
            {
                return Config.TextColor;
            }
            set
            {
                if (value == Config.TextColor)
                    return;

                Config.TextColor = value;
                NotifyOfPropertyChange(nameof(TextColor));
            }
        }

        public ObservableCollection<int> AvailableTextSizes { get; }

        public int TextEmSize
        {
            get
            {
                return Config.TextEmSize;
            }
            set
            {
                // The test goes through the getter, which reads Config.TextEmSize, so it behaves
                // like the other properties.
                if (value == TextEmSize)
                    return;

                Config.TextEmSize = value;
                NotifyOfPropertyChange(nameof(TextEmSize));
            }
        }

        public double TextPositionOnLine
        {
            get
            {
                return Config.TextPositionOnLine;
            }
            set
            {
                // The equality test sees the raw value, while the stored one is held between 0 and
                // 1 by MathHelpers.Clamp, e.g. 1.4 would be stored as 1 and -0.2 as 0.
                if (RealExtensions.EQ(value, Config.TextPositionOnLine, 0.01))
                    return;

                Config.TextPositionOnLine = MathHelpers.Clamp(value, 0, 1);
                NotifyOfPropertyChange(nameof(TextPositionOnLine));
            }
        }

        public double TextMinimumScale
        {
            get
            {
                return Config.TextMinimumScale;
            }
            set
            {
                if (RealExtensions.EQ(value, Config.TextMinimumScale, 0.01))
                    return;

                Config.TextMinimumScale = value;
                NotifyOfPropertyChange(nameof(TextMinimumScale));
            }
        }

        public double TextMaximumScale
        {
            get
            {
                return Config.TextMaximumScale;
            }
            set
            {
                if (RealExtensions.EQ(value, Config.TextMaximumScale, 0.01))
                    return;

                Config.TextMaximumScale = value;
                NotifyOfPropertyChange(nameof(TextMaximumScale));
            }
        }

        #endregion Text
    }
}
