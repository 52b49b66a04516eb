/*
 * Binds text graphic settings straight to a TextGraphicConfig, without a local copy. Each property
 * reads from and writes to Config immediately, so there is nothing to save or revert. The size,
 * horizontal alignment and vertical alignment option lists are copied once, at construction, into
 * observable collections for binding.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;
using ElleVo.Common.ViewModel;

namespace ElleVo.Maps.ViewModels
{
    public class TextGraphicConfigViewModel : BindableObject
    {
        public TextGraphicConfigViewModel(TextGraphicConfig config)
        {
            // Throws with the parameter name, so every property below can assume Config is set.
            Config = config ?? throw new ArgumentNullException(nameof(config));
            // Text sizes share the symbol size list. The new collection is a snapshot, so later
            // changes to the source list do not appear in it.
            AvailableSizes = new ObservableCollection<double>(SymbolConfig.AvailableSizes);
            TextAlignmentOptions = new ObservableCollection<Tuple<System.Windows.TextAlignment, string>>(TextGraphicConfig.TextAlignmentOptions);
            VerticalAlignmentOptions = new ObservableCollection<Tuple<VerticalAlignment, string>>(TextGraphicConfig.VerticalAlignmentOptions);
        }

        public TextGraphicConfig Config { get; }

        public bool IsVisible
        {
            get => Config.IsVisible;
            // Writing an equal value returns early without notifying. Otherwise the config is
            // updated before the notification, so listeners that read back see the new value. The
            // other properties follow the same pattern.
            set
            {
                if (value == Config.IsVisible)
                    return;

                Config.IsVisible = value;
                NotifyOfPropertyChange(nameof(IsVisible));
            }
        }

        public Color Foreground
        {
            get => Config.Foreground;
            set
            {
                if (value == Config.Foreground)
                    return;

                Config.Foreground = value;
                NotifyOfPropertyChange(nameof(Foreground));
            }
        }

        public double Size
        {
            get => Config.Size;
            set
            {
                if (value == Config.Size)
                    return;

                Config.Size = value;
                NotifyOfPropertyChange(nameof(Size));
            }
        }

        public ObservableCollection<double> AvailableSizes { get; }

        public System.Windows.TextAlignment TextAlignment
        {
            get => Config.TextAlignment;
            set
            {
                if (value == Config.TextAlignment)
                    return;

                Config.TextAlignment = value;
                NotifyOfPropertyChange(nameof(TextAlignment));
            }
        }

        public ObservableCollection<Tuple<System.Windows.TextAlignment, string>> TextAlignmentOptions { get; }

        /// <summary>
        /// This is ElleVo.Maps.VerticalAlignment (Top, Middle, Bottom), not the WPF type, because
        /// System.Windows itself is not imported here; TextAlignment, by contrast, is spelled out
        /// as the WPF type.
        /// </summary>
        public VerticalAlignment VerticalAlignment
        {
            get => Config.VerticalAlignment;
            set
            {
                if (value == Config.VerticalAlignment)
                    return;

                Config.VerticalAlignment = value;
                NotifyOfPropertyChange(nameof(VerticalAlignment));
            }
        }


        public ObservableCollection<Tuple<VerticalAlignment, string>> VerticalAlignmentOptions { get; }

        /// <summary>
        /// Stored as given and set independently of MaximumScale.
        /// </summary>
        public double MinimumScale
        {
            get => Config.MinimumScale;
            set
            {
                if (value == Config.MinimumScale)
                    return;

                Config.MinimumScale = value;
                NotifyOfPropertyChange(nameof(MinimumScale));
            }
        }

        public double MaximumScale
        {
            get => Config.MaximumScale;
            set
            {
                if (value == Config.MaximumScale)
                    return;

                Config.MaximumScale = value;
                NotifyOfPropertyChange(nameof(MaximumScale));
            }
        }
    }
}
