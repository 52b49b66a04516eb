/*
 * Edits a TextConfig's visibility, colour, size and scale range through its own fields, which are
 * loaded whenever a different TextConfig is assigned. HasChanges compares those fields with the
 * config. SaveChanges writes them back only when something differs, and RevertChanges reloads
 * them. AssignFrom copies the fields from another instance of this view model.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;

namespace ElleVo.Maps.ViewModels
{
    public class TextConfigViewModel : BindableObject
    {
        #region field

        private TextConfig textConfig;

        private bool isVisible;

        private System.Windows.Media.Color color;

        private double size;

        #endregion

        public TextConfigViewModel(TextConfig textConfig)
        {
            if (textConfig == null)
            {
                throw new ArgumentNullException();
            }

            // Assigning through the property rather than the field triggers RevertChanges, which
            // loads the initial values.
            TextConfig = textConfig;
        }
        



        #region property

        public TextConfig TextConfig
        {
            get => textConfig;
            protected set
            {
                // Reassigning the same instance does nothing; a different instance discards
                // pending edits by reloading from it.
                if (textConfig != value)
                {
                    textConfig = value;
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

        public System.Windows.Media.Color Color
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

        public double Size
        {
            get => size;
            set
            {
                if (value != size)
                {
                    size = value;
                    RaisePropertyChanged(nameof(Size));
                }
            }
        }

        /// <summary>
        /// The size choices come from SymbolConfig, not from the wrapped TextConfig.
        /// </summary>
        public IEnumerable<double> AvailableSizes => SymbolConfig.AvailableSizes;

        /// <summary>
        /// MinimumScale and MaximumScale are plain auto-properties and raise no change
        /// notifications, unlike the three properties above.
        /// </summary>
        public double MinimumScale { get; set; }

        public double MaximumScale { get; set; }

        #endregion

        public void AssignFrom(TextConfigViewModel source)
        {
            // Copies another view model's pending values, not its saved config; a null source
            // throws NullReferenceException on first access.
            IsVisible = source.IsVisible;
            Color = source.Color;
            Size = source.Size;
            MinimumScale = source.MinimumScale;
            MaximumScale = source.MaximumScale;
        }

        public bool HasChanges()
        {
            // Exact comparisons, so any difference in a double counts as a pending change.
            return 
                textConfig.IsVisible != IsVisible || 
                textConfig.Color != Color || 
                textConfig.Size != Size || 
                textConfig.MinimumScale != MinimumScale || 
                textConfig.MaximumScale != MaximumScale;
        }

        public void SaveChanges()
        {
            if (HasChanges())
            {
                textConfig.IsVisible = IsVisible;
                textConfig.Color = Color;
                textConfig.Size = Size;
                textConfig.MinimumScale = MinimumScale;
                textConfig.MaximumScale = MaximumScale;
            }
        }

        public void RevertChanges()
        {
            IsVisible = textConfig.IsVisible;
            Color = textConfig.Color;
            Size = textConfig.Size;
            MinimumScale = textConfig.MinimumScale;
            MaximumScale = textConfig.MaximumScale;
        }
    }
}
