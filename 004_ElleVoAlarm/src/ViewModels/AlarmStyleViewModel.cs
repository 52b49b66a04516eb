/*
 * Edits one AlarmStyle through a buffered copy of its four display settings: foreground,
 * background, flashing and font size. The constructor loads the buffer from the style through
 * RevertChanges. HasChanges compares the buffer with the style, SaveChanges copies differing
 * values into the style, and RevertChanges copies them back. The properties carry Category and
 * DisplayName attributes so a property grid can group and label them. Font size is compared with a
 * tolerance rather than exact equality.
 */
using System.ComponentModel;
using System.Windows.Media;
using ElleVo.Alarm.Models;
using ElleVo.Framework;

namespace ElleVo.Alarm.ViewModels
{
    internal class AlarmStyleViewModel : SaveableScreen
    {
        private readonly AlarmStyle style;
        private Color foreground;
        private Color background;
        private bool isFlashing;
        private double fontSize;
        /// <summary>
        /// Font sizes that differ by no more than this count as equal. For example, 12.0 and
        /// 12.0000005 differ by 5e-7, so no change is reported.
        /// </summary>
        private const double Tolerance = 1e-6;

        public AlarmStyleViewModel(AlarmStyle style) : base(DialogButtons.Save | DialogButtons.Cancel)
        {
            this.style = style;
            // The backing fields start at their defaults, so every setting that differs from the
            // style is copied into the buffer here.
            RevertChanges();
        }

        [Category("Alarm Result")]
        [DisplayName("Foreground")]
        public Color Foreground
        {
            get { return foreground; }
            set
            {
                if (value == foreground)
                {
                    return;
                }

                foreground = value;
                NotifyOfPropertyChange(() => Foreground);
            }
        }

        [Category("Alarm Result")]
        [DisplayName("Background")]
        public Color Background
        {
            get { return background; }
            set
            {
                if (value == background)
                {
                    return;
                }

                background = value;
                NotifyOfPropertyChange(() => Background);
            }
        }

        [Category("Alarm Result")]
        [DisplayName("Flashing")]
        public bool IsFlashing
        {
            get { return isFlashing; }
            // Unlike the colour setters, this setter raises the notification even when the value
            // is unchanged.
            set
            {
                isFlashing = value;
                NotifyOfPropertyChange(() => IsFlashing);
            }
        }

        [Category("Alarm Result")]
        [DisplayName("Font Size")]
        public double FontSize
        {
            get { return fontSize; }
            set
            {
                fontSize = value;
                NotifyOfPropertyChange(() => FontSize);
            }
        }

        /// <summary>
        /// Returns at the first differing setting. It is false only when all four match, with font
        /// size judged through FontSizeChanged.
        /// </summary>
        public override bool HasChanges()
        {
            if (Foreground != style.Foreground)
            {
                return true;
            }

            if (Background != style.Background)
            {
                return true;
            }

            if (style.IsFlashing != IsFlashing)
            {
                return true;
            }

            if (FontSizeChanged())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes only the settings that differ, so the style's own setters are not called for
        /// values that already match.
        /// </summary>
        public override void SaveChanges()
        {
            if (Foreground != style.Foreground)
            {
                style.Foreground = Foreground;
            }

            if (Background != style.Background)
            {
                style.Background = Background;
            }

            if (style.IsFlashing != IsFlashing)
            {
                style.IsFlashing = IsFlashing;
            }

            if (FontSizeChanged())
            {
                style.FontSize = FontSize;
            }
        }

        /// <summary>
        /// Sealed, so the call from the constructor always runs this body. Each setter it calls
        /// raises its own change notification.
        /// </summary>
        public sealed override void RevertChanges()
        {
            if (Foreground != style.Foreground)
            {
                Foreground = style.Foreground;
            }

            if (Background != style.Background)
            {
                Background = style.Background;
            }

            if (style.IsFlashing != IsFlashing)
            {
                IsFlashing = style.IsFlashing;
            }

            if (FontSizeChanged())
            {
                FontSize = style.FontSize;
            }
        }

        /// <summary>
        /// Example: the style holds 10 and the buffer holds 10.5, so the absolute difference is
        /// 0.5, which exceeds 1e-6 and returns true.
        /// </summary>
        private bool FontSizeChanged()
        {
            return System.Math.Abs(style.FontSize - FontSize) > Tolerance;
        }
    }
}
