/*
 * Edits a ValueTextConfig through working copies. UpdateFromModel copies the model's
 * strike-through, flashing, warning and error colours, timeout and override flag into this object.
 * The bindable properties change those copies, HasChanges compares them with the model, and
 * SaveChanges writes them back. Each of the three methods also calls its base-class counterpart.
 * Strike-through additionally drives the computed TextDecorations collection.
 */
using System;
using ElleVo.BigTextView.Models;
using ElleVo.Framework;
using System.Windows;
using System.Windows.Media;

namespace ElleVo.BigTextView.ViewModels
{
    internal class ValueTextConfigViewModel : TextConfigViewModel
    {
        private bool _overrideGlobalTimeout;
        private TimeSpan timeout;
        private Color warningForeground;
        private Color errorForeground;
        private bool isFlashing;
        private bool isStrikeThrough;

        public ValueTextConfigViewModel(ValueTextConfig textConfig, DialogButtons buttons = DialogButtons.None)
            : base(textConfig, buttons)
        {
        }

        /// <summary>
        /// Typed view of the base class's textConfig field. The as cast gives null if that field
        /// holds another config type, and every model access below would then throw.
        /// </summary>
        ValueTextConfig ValueTextConfig => textConfig as ValueTextConfig;

        public bool OverrideGlobalTimeout
        {
            get => _overrideGlobalTimeout;
            set
            {
                // Setting the same value raises no notification; Timeout, IsFlashing and
                // IsStrikeThrough notify on every set, even when the value is unchanged.
                if (value == _overrideGlobalTimeout)
                    return;
                _overrideGlobalTimeout = value;
                NotifyOfPropertyChange(nameof(OverrideGlobalTimeout));
            }
        }

        public TimeSpan Timeout
        {
            get => timeout;
            set
            {
                timeout = value;
                NotifyOfPropertyChange(nameof(Timeout));
            }
        }

        public Color WarningForeground
        {
            get => warningForeground;
            set
            {
                if (value != warningForeground)
                {
                    warningForeground = value;
                    NotifyOfPropertyChange(nameof(WarningForeground));
                }
            }
        }

        public Color ErrorForeground
        {
            get => errorForeground;
            set
            {
                if (value != errorForeground)
                {
                    errorForeground = value;
                    NotifyOfPropertyChange(nameof(ErrorForeground));
                }
            }
        }

        public bool IsFlashing
        {
            get => isFlashing;
            set
            {
                isFlashing = value;
                NotifyOfPropertyChange(nameof(IsFlashing));
            }
        }

        public bool IsStrikeThrough
        {
            get => isStrikeThrough;
            set
            {
                isStrikeThrough = value;
                NotifyOfPropertyChange(nameof(IsStrikeThrough));
                // TextDecorations has no field of its own, so it must be announced here or bound
                // text would keep its old decoration.
                NotifyOfPropertyChange(nameof(TextDecorations));
            }
        }

        public TextDecorationCollection TextDecorations
        {
            get
            {
                // A new collection is built on each read: true gives one Strikethrough entry,
                // false an empty collection that removes any decoration.
                if (IsStrikeThrough)
                    return new TextDecorationCollection {System.Windows.TextDecorations.Strikethrough};
                return new TextDecorationCollection();
            }
        }

        protected override void UpdateFromModel()
        {
            // The first four values are written to fields, so they raise no notifications; Timeout
            // and OverrideGlobalTimeout go through their setters and do notify.
            isStrikeThrough = ValueTextConfig.IsStrikeThrough;
            isFlashing = ValueTextConfig.IsFlashing;
            // Only the Color is copied out of the model's foreground objects, and SaveChanges
            // writes it back into those same objects.
            warningForeground = ValueTextConfig.WarningForeground.Color;
            errorForeground = ValueTextConfig.ErrorForeground.Color;
            Timeout = ValueTextConfig.Timeout;
            OverrideGlobalTimeout = ValueTextConfig.OverrideGlobalTimeout;
            base.UpdateFromModel();
        }

        public override bool HasChanges()
        {
            // The base-class comparison runs first, and the first difference found returns true.
            if (base.HasChanges())
                return true;
            if (isStrikeThrough != ValueTextConfig.IsStrikeThrough)
                return true;
            if (isFlashing != ValueTextConfig.IsFlashing)
                return true;
            if (warningForeground != ValueTextConfig.WarningForeground.Color)
                return true;
            if (errorForeground != ValueTextConfig.ErrorForeground.Color)
                return true;
            if (OverrideGlobalTimeout != ValueTextConfig.OverrideGlobalTimeout)
                return true;
            if (Timeout != ValueTextConfig.Timeout)
                return true;
            return false;
        }

        public override void SaveChanges()
        {
            ValueTextConfig.IsStrikeThrough = isStrikeThrough;
            ValueTextConfig.IsFlashing = isFlashing;
            ValueTextConfig.WarningForeground.Color = warningForeground;
            ValueTextConfig.ErrorForeground.Color = errorForeground;
            ValueTextConfig.OverrideGlobalTimeout = OverrideGlobalTimeout;
            ValueTextConfig.Timeout = Timeout;
            // This class's values are written to the model before the base class saves its own.
            base.SaveChanges();
        }
    }
}
