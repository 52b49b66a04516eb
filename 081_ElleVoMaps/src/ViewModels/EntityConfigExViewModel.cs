/*
 * Exposes an EntityConfig's visibility, opacity and scale limits for binding, writing each change
 * straight into the config rather than buffering it, so there is nothing to save or revert. Each
 * setter skips both the write and the change notification when the new value matches the stored
 * one, comparing doubles through EQ with a tolerance.
 */
using System;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.ViewModel;

// ReSharper disable ExplicitCallerInfoArgument
namespace ElleVo.Maps.ViewModels
{
    public class EntityConfigExViewModel : BindableObject
    {
        public EntityConfigExViewModel(EntityConfig entityConfig)
        {
            // A null config throws at construction, so every property reads EntityConfig without a
            // null check.
            EntityConfig = entityConfig ?? throw new ArgumentNullException();
        }

        public EntityConfig EntityConfig { get; }

        public bool IsVisible
        {
            get => EntityConfig.IsVisible;
            set
            {
                if (value == EntityConfig.IsVisible) return;

                EntityConfig.IsVisible = value;
                NotifyOfPropertyChange(nameof(IsVisible));
            }
        }

        public double Opacity
        {
            get => EntityConfig.Opacity;
            set
            {
                // EQ gets 0.01 here and 0.0001 for the scale limits; unlike the buffered view
                // model, the value is written without clamping.
                if (value.EQ(EntityConfig.Opacity, 0.01)) return;

                EntityConfig.Opacity = value;
                NotifyOfPropertyChange(nameof(Opacity));
            }
        }

        public double MinimumScale
        {
            get => EntityConfig.MinimumScale;
            set
            {
                if (value.EQ(EntityConfig.MinimumScale, 0.0001)) return;

                EntityConfig.MinimumScale = value;
                NotifyOfPropertyChange(nameof(MinimumScale));
            }
        }

        public double MaximumScale
        {
            get => EntityConfig.MaximumScale;
            set
            {
                if (value.EQ(EntityConfig.MaximumScale, 0.0001)) return;

                EntityConfig.MaximumScale = value;
                NotifyOfPropertyChange(nameof(MaximumScale));
            }
        }
    }
}
