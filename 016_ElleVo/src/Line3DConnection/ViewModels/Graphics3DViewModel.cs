/*
 * A save/cancel dialog screen that edits working copies of a Line3DGraphics3D's color, diameter
 * and visibility. The constructor loads the copies from the model. HasChanges compares them field
 * by field, SaveChanges writes them back and RevertChanges reloads them.
 */
using System.Windows.Media;
using ElleVo.Common.Units;
using ElleVo.Framework;

namespace ElleVo.Line3DConnection.ViewModels
{
    class Graphics3DViewModel : SaveableScreen
    {
        public Graphics3DViewModel(Line3DGraphics3D graphics3D)
            : base(DialogButtons.Save | DialogButtons.Cancel)
        {
            this.graphics3D = graphics3D;
            // Filling the three fields from the model here makes HasChanges start out false.
            RevertChanges();
        }

        public Color LineColor
        {
            get { return lineColor; }
            set
            {
                lineColor = value;
                NotifyOfPropertyChange("LineColor");
            }
        }

        public Length LineDiameter
        {
            get { return lineDiameter; }
            set
            {
                lineDiameter = value;
                NotifyOfPropertyChange("LineDiameter");
            }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                NotifyOfPropertyChange("IsVisible");
            }
        }

        public override bool HasChanges()
        {
            // Compares the backing fields with the model, and any single difference is enough.
            return
                graphics3D.LineColor != lineColor ||
                graphics3D.Diameter != lineDiameter ||
                graphics3D.IsVisible != isVisible;
        }

        public override void SaveChanges()
        {
            // If any one value differs, all three are written, including those that did not
            // change.
            if (HasChanges())
            {
                graphics3D.LineColor = lineColor;
                graphics3D.Diameter = lineDiameter;
                graphics3D.IsVisible = isVisible;
            }
        }

        public override void RevertChanges()
        {
            LineColor = graphics3D.LineColor;
            LineDiameter = graphics3D.Diameter;
            IsVisible = graphics3D.IsVisible;
        }

        private readonly Line3DGraphics3D graphics3D;
        private Color lineColor;
        private Length lineDiameter;
        private bool isVisible;
    }
}
