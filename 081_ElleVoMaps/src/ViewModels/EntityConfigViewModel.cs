/*
 * Buffers the visibility, opacity and scale limits of an EntityConfig so they can be edited and
 * then saved into the config or reverted from it. Assigning EntityConfig copies the four values
 * into private fields through the setters. HasChanges compares those fields with the config,
 * SaveChanges writes them back and calls NotifyChanged, and RevertChanges reassigns the same
 * config to reload them. The copy, change-check, save and revert methods are virtual so subclasses
 * can add their own child settings.
 */
using System;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.ViewModel;

namespace ElleVo.Maps.ViewModels
{
    public class EntityConfigViewModel : BindableObject
    {
        public EntityConfigViewModel(EntityConfig entityConfig)
        {
            if (entityConfig == null)
            {
                throw new ArgumentNullException();
            }

            EntityConfig = entityConfig;
        }

        public EntityConfig EntityConfig
        {
            get { return entityConfig; }
            // There is no equality check here, so assigning the current config again reloads all
            // four fields; RevertChanges depends on this.
            protected set
            {
                entityConfig = value;
                IsVisible = entityConfig.IsVisible;
                Opacity = entityConfig.Opacity;
                MinimumScale = entityConfig.MinimumScale;
                MaximumScale = entityConfig.MaximumScale;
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

        public double Opacity
        {
            get => opacity;
            set
            {
                if (value != opacity)
                {
                    // The stored value is clamped to 0..1, e.g. 1.7 becomes 1 and -0.3 becomes 0.
                    opacity = MathHelpers.Clamp(value, 0, 1);
                    RaisePropertyChanged(nameof(Opacity));
                }
            }
        }

        public double MinimumScale
        {
            get => minimumScale;
            set
            {
                if (value.Equals(minimumScale)) return;

                // Negative values are clamped to 0 and there is no upper bound, e.g. -5 stores 0;
                // the same rule applies to MaximumScale.
                minimumScale = MathHelpers.Clamp(value, 0, double.PositiveInfinity);
                NotifyOfPropertyChange(nameof(MinimumScale));
            }
        }

        public double MaximumScale
        {
            get => maximumScale;
            set
            {
                if (value.Equals(maximumScale)) return;

                maximumScale = MathHelpers.Clamp(value, 0, double.PositiveInfinity);
                NotifyOfPropertyChange(nameof(MaximumScale));
            }
        }

        /// <summary>
        /// Copies opacity and visibility from the source, then writes those two and this object's
        /// own scale limits straight into the entity config, skipping the HasChanges check and the
        /// NotifyChanged call that SaveChanges makes; the source's scale limits are not copied.
        /// </summary>
        public virtual void AssignFrom(EntityConfigViewModel source)
        {
            Opacity = source.Opacity;
            IsVisible = source.IsVisible;
            entityConfig.Opacity = Opacity;
            entityConfig.IsVisible = IsVisible;
            entityConfig.MinimumScale = MinimumScale;
            entityConfig.MaximumScale = MaximumScale;
        }

        public virtual bool HasChanges()
        {
            // Each field is compared exactly with the config, and a difference in any one of them
            // makes the result true.
            return entityConfig.IsVisible != isVisible
                || entityConfig.Opacity != Opacity
                || entityConfig.MinimumScale != MinimumScale
                || entityConfig.MaximumScale != MaximumScale;
        }

        public virtual void SaveChanges()
        {
            if (!HasChanges()) return;

            entityConfig.IsVisible = isVisible;
            entityConfig.Opacity = Opacity;
            entityConfig.MinimumScale = MinimumScale;
            entityConfig.MaximumScale = MaximumScale;
            // NotifyChanged is called last, after all four values are in the config.
            entityConfig.NotifyChanged();
        }

        public virtual void RevertChanges()
        {
            EntityConfig = entityConfig;
        }

        private EntityConfig entityConfig;
        private bool isVisible;
        private double opacity;
        private double minimumScale;
        private double maximumScale;
    }
}
