using ElleVo.Common.Units;
using ElleVo.Framework;
using System.Windows.Media;

namespace ElleVo.StraightLineConnection.ViewModels
{
    /// <summary>
    ///     Graphics3DViewModel for straight line 3D graphics.
    /// </summary>
    internal class Graphics3DViewModel : SaveableScreen
    {
        /// <summary>
        /// This is the config passed in, usually the working copy owned by the configure screen, so
        /// SaveChanges here writes into that copy and not into the saved model.
        /// </summary>
        private readonly StraightLineGraphics3DConfig graphics3DConfig;
        private Color lineColor;
        private Length lineDiameter;
        private bool isVisible;

        /// <summary>
        ///     Constructor
        /// </summary>
        public Graphics3DViewModel(StraightLineGraphics3DConfig graphics3DConfig)
            : base(DialogButtons.Apply | DialogButtons.Reset)
        {
            this.graphics3DConfig = graphics3DConfig;

            // Loads the fields from the config so a fresh screen reports no changes.
            RevertChanges();
        }

        /// <summary>
        ///     Gets or sets the color to draw lines in.
        /// </summary>
        public Color LineColor
        {
            get => lineColor;
            set
            {
                lineColor = value;
                NotifyOfPropertyChange(nameof(LineColor));
            }
        }

        /// <summary>
        ///     Gets or sets the diameter to draw lines with.
        /// </summary>
        public Length LineDiameter
        {
            get => lineDiameter;
            set
            {
                lineDiameter = value;
                NotifyOfPropertyChange(nameof(LineDiameter));
            }
        }

        /// <summary>
        ///     Gets or sets the line visibility.
        /// </summary>
        public bool IsVisible
        {
            get => isVisible;
            set
            {
                isVisible = value;
                NotifyOfPropertyChange(nameof(IsVisible));
            }
        }

        /// <summary>
        ///     Check whether something was changed in this screen.
        /// </summary>
        public override bool HasChanges()
        {
            // True when any of colour, diameter or visibility differs from the config.
            return graphics3DConfig.LineColor != lineColor ||
                   graphics3DConfig.Diameter != lineDiameter ||
                   graphics3DConfig.IsVisible != isVisible;
        }

        /// <summary>
        ///     Save changes made to this screen.
        /// </summary>
        public override void SaveChanges()
        {
            // Writes all three values together, and only when at least one differs, so an
            // unchanged screen never touches the config.
            if (HasChanges())
            {
                graphics3DConfig.LineColor = lineColor;
                graphics3DConfig.Diameter = lineDiameter;
                graphics3DConfig.IsVisible = isVisible;
            }
        }

        /// <summary>
        ///     Throw away changes made to this screen.  Reset all the fields to 
        ///     the values in the model.
        /// </summary>
        public override void RevertChanges()
        {
            LineColor = graphics3DConfig.LineColor;
            LineDiameter = graphics3DConfig.Diameter;
            IsVisible = graphics3DConfig.IsVisible;
        }
    }
}
