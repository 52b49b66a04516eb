/*
 * Wraps a SymbolConfig as an editable, bindable copy. The constructor and the SymbolConfig setter
 * load symbol, color, fill, size and thickness into local fields through RevertChanges. Bound
 * views edit those fields, each raising change notification. HasChanges compares the fields with
 * the config, and SaveChanges writes them back. IsVisible and Opacity are local only: they are
 * never loaded from, compared with, or saved to the config. AssignFrom copies values from another
 * view model without touching either config.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Helpers;
using ElleVo.Common.ViewModel;

namespace ElleVo.Maps.ViewModels
{
    public class SymbolConfigViewModel : BindableObject
    {
        private SymbolConfig symbolConfig;

        public SymbolConfigViewModel(SymbolConfig symbolConfig)
        {
            // Null is rejected up front because the setter would silently ignore it (the field
            // already starts null), and later calls to HasChanges, SaveChanges or RevertChanges
            // would then fail on the missing config.
            if (symbolConfig == null)
            {
                throw new ArgumentNullException();
            }
            SymbolConfig = symbolConfig;
        }

        public SymbolConfig SymbolConfig
        {
            get { return symbolConfig; }
            // Reassigning the same instance does nothing, so pending edits survive. A different
            // config reloads all five edited values, and any unsaved edits are discarded.
            protected set
            {
                if (symbolConfig != value)
                {
                    symbolConfig = value;
                    RevertChanges();
                }
            }
        }

        private bool isVisible;
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                if (value != isVisible)
                {
                    isVisible = value;
                    RaisePropertyChanged("IsVisible");
                }
            }
        }

        private EntitySymbolType symbol;
        public EntitySymbolType Symbol
        {
            get { return symbol; }
            set
            {
                if (value != symbol)
                {
                    symbol = value;
                    RaisePropertyChanged("Symbol");
                }
            }
        }

        /// <summary>
        /// Pairs of symbol type and display name offered for selection, read from GeometrySymbol
        /// rather than held per instance.
        /// </summary>
        public IEnumerable<Tuple<EntitySymbolType, string>> AvailableSymbols
        {
            get { return GeometrySymbol.AvailableSymbols; }
        }

        private System.Windows.Media.Color color;
        public System.Windows.Media.Color Color
        {
            get { return color; }
            set
            {
                if (value != color)
                {
                    color = value;
                    RaisePropertyChanged("Color");
                }
            }
        }

        private System.Windows.Media.Color fill;
        public System.Windows.Media.Color Fill
        {
            get { return fill; }
            set
            {
                if (value != fill)
                {
                    fill = value;
                    RaisePropertyChanged("Fill");
                }
            }
        }

        private double thicknesss;
        public double Thickness
        {
            get { return thicknesss; }
            set
            {
                if (value != thicknesss)
                {
                    thicknesss = value;
                    RaisePropertyChanged("Thickness");
                }
            }
        }

        public IEnumerable<double> AvailableThicknesses
        {
            get { return SymbolConfig.AvailableThicknesses; }
        }

        private double size;
        public double Size
        {
            get { return size; }
            set 
            {
                if (value != size)
                {
                    size = value;
                    RaisePropertyChanged("Size");
                }
            }
        }

        public IEnumerable<double> AvailableSizes
        {
            get { return SymbolConfig.AvailableSizes; }
        }

        private double opacity;
        public double Opacity
        {
            get { return opacity; }
            set
            {
                // The check compares the raw value before clamping. For example, setting 1.5
                // stores 1.0; setting 1.5 again still passes the check, because 1.5 differs from
                // the stored 1.0, so the notification is raised again.
                if (value != opacity)
                {
                    opacity = MathHelpers.Clamp(value, 0.0, 1.0);
                    RaisePropertyChanged("Opacity");
                }
            }
        }

        /// <summary>
        /// A null source is ignored. Values go through the setters, so only properties that
        /// actually differ raise notification. Opacity and IsVisible are not copied.
        /// </summary>
        public virtual void AssignFrom(SymbolConfigViewModel source)
        {
            if (source != null)
            {
                Symbol = source.symbol;
                Size = source.Size;
                Fill = source.Fill;
                Color = source.Color;
                Thickness = source.Thickness;
            }
        }

        /// <summary>
        /// Only the five config-backed values are compared, and doubles are compared exactly. Edits
        /// to IsVisible or Opacity never count as changes.
        /// </summary>
        public bool HasChanges()
        {
            return symbolConfig.Symbol != Symbol
                   || symbolConfig.Color != Color || symbolConfig.Fill != Fill
                   || symbolConfig.Size != Size || symbolConfig.Thickness != Thickness;
        }

        /// <summary>
        /// When any value differs, all five are written to the config together, not just the
        /// changed ones.
        /// </summary>
        public void SaveChanges()
        {
            if (HasChanges())
            {
                symbolConfig.Symbol = Symbol;
                symbolConfig.Color = Color;
                symbolConfig.Fill = Fill;
                symbolConfig.Size = Size;
                symbolConfig.Thickness = Thickness;
            }
        }

        /// <summary>
        /// Reloads through the setters, so bound views are refreshed only for values that differ
        /// from the config.
        /// </summary>
        public void RevertChanges()
        {
            Symbol = symbolConfig.Symbol;
            Color = symbolConfig.Color;
            Fill = symbolConfig.Fill;
            Size = symbolConfig.Size;
            Thickness = symbolConfig.Thickness;
        }
    }
}
