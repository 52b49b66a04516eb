/*
 * Exposes a SymbolGraphicConfig to data binding as a pass-through. Every property reads the
 * wrapped config. Every setter writes straight into it and raises a notification for that property
 * alone, skipping values equal to the current one. The option lists offered to the view cover
 * symbol types, thicknesses, sizes, size units and label origins. They are copied once from static
 * sources into observable collections in the constructor.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Caliburn.Micro;

namespace ElleVo.Maps.ViewModels
{
    public class SymbolGraphicConfigViewModel : PropertyChangedBase
    {
        public SymbolGraphicConfigViewModel(SymbolGraphicConfig config)
        {
            // A null config throws ArgumentNullException naming the parameter, so every later
            // property access can rely on Config.
            Config = config ?? throw new ArgumentNullException(nameof(config));

            // Each list is a snapshot taken here, and later changes to the static sources do not
            // reach it. The tuple lists pair each value with a string.
            AvailableSymbols = new ObservableCollection<Tuple<EntitySymbolType, string>>(GeometrySymbol.AvailableSymbols);
            AvailableThicknesses = new ObservableCollection<double>(SymbolGraphicConfig.AvailableThicknesses);
            AvailableSizes = new ObservableCollection<double>(SymbolGraphicConfig.AvailableSizes);
            AvailableSizeUnits = new ObservableCollection<Tuple<SizeUnits, string>>(SymbolGraphicConfig.SizeUnitOptions);
            PositionOriginOptions = new ObservableCollection<Tuple<PositionOrigin, string>>(SymbolGraphicConfig.PositionOriginOptions);
        }

        public SymbolGraphicConfig Config { get; }

        public bool IsVisible
        {
            get => Config.IsVisible;
            set
            {
                // The equality check keeps a binding that writes back the same value from raising
                // a redundant notification.
                if (value == Config.IsVisible)
                    return;

                Config.IsVisible = value;
                NotifyOfPropertyChange(nameof(IsVisible));
            }
        }

        #region Scale

        public double MinimumScale
        {
            get => Config.MinimumScale;
            set
            {
                // Exact double comparison: any difference, however small, is written and notified.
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

        #endregion

        public EntitySymbolType Symbol
        {
            get => Config.Symbol;
            set
            {
                if (value == Config.Symbol)
                    return;

                Config.Symbol = value;
                NotifyOfPropertyChange(nameof(Symbol));
            }
        }

        public ObservableCollection<Tuple<EntitySymbolType, string>> AvailableSymbols { get; }

        /// <summary>
        /// Color and Fill are stored separately, and changing one here never updates the other.
        /// </summary>
        public Color Color
        {
            get => Config.Color;
            set
            {
                if (value == Config.Color)
                    return;

                Config.Color = value;
                NotifyOfPropertyChange(nameof(Color));
            }
        }

        public Color Fill
        {
            get => Config.Fill;
            set
            {
                if (value == Config.Fill)
                    return;

                Config.Fill = value;
                NotifyOfPropertyChange(nameof(Fill));
            }
        }

        public double Thickness
        {
            get => Config.Thickness;
            set
            {
                if (value == Config.Thickness)
                    return;

                Config.Thickness = value;
                NotifyOfPropertyChange(nameof(Thickness));
            }
        }

        public ObservableCollection<double> AvailableThicknesses { get; }

        public double Size
        {
            get => Config.Size;
            set
            {
                // Size and SizeUnits are independent; changing the units does not convert the
                // stored number.
                if (value == Config.Size)
                    return;

                Config.Size = value;
                NotifyOfPropertyChange(nameof(Size));
            }
        }

        public ObservableCollection<double> AvailableSizes { get; }

        public SizeUnits SizeUnits
        {
            get => Config.SizeUnits;
            set
            {
                if(value == Config.SizeUnits)
                    return;

                Config.SizeUnits = value;
                NotifyOfPropertyChange(nameof(SizeUnits));
            }
        }

        public ObservableCollection<Tuple<SizeUnits, string>> AvailableSizeUnits { get; }

        public PositionOrigin LabelOrigin
        {
            get => Config.LabelOrigin;
            set
            {
                // Label origin follows the same pattern, with its choices offered through
                // PositionOriginOptions.
                if(value == Config.LabelOrigin)
                    return;

                Config.LabelOrigin = value;
                NotifyOfPropertyChange(nameof(LabelOrigin));
            }
        }

        public ObservableCollection<Tuple<PositionOrigin, string>> PositionOriginOptions { get; }
    }
}
