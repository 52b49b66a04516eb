/*
 * An editable copy of a pipeline's 3D display settings: line colour, diameter and visibility. The
 * constructor loads the values through RevertChanges. Edits stay in this model until SaveChanges
 * writes all three back. The model is written and notified only when at least one value differs.
 */
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Framework;
using System.Windows.Media;

namespace ElleVo.Pipelines.ViewModels
{
    public class PipelineGraphics3DViewModel : SaveableScreen
    {
        private readonly Models.PipelineGraphics3D graphics3D;

        public PipelineGraphics3DViewModel(Models.PipelineGraphics3D graphics3D)
            : base(DialogButtons.OkCancel)
        {
            this.graphics3D = graphics3D;
            // The fields start at their defaults. Any model value that differs is copied in
            // through the setters, which raises property notifications.
            RevertChanges();
        }

        private Color lineColor;

        public Color LineColor
        {
            get => lineColor;

            set
            {
                lineColor = value;
                NotifyOfPropertyChange(nameof(LineColor));
            }
        }

        private Length lineDiameter;

        public Length LineDiameter
        {
            get => lineDiameter;

            set
            {
                lineDiameter = value;
                NotifyOfPropertyChange(nameof(LineDiameter));
            }
        }

        private bool isVisible;

        public bool IsVisible
        {
            get => isVisible;

            set
            {
                isVisible = value;
                NotifyOfPropertyChange(nameof(IsVisible));
            }
        }

        public override bool HasChanges()
        {
            // Returns true if any one of the three values differs from the model.
            return graphics3D.LineColor != lineColor ||
                graphics3D.Diameter != lineDiameter ||
                graphics3D.IsVisible != isVisible;
        }

        public override void SaveChanges()
        {
            if (HasChanges())
            {
                graphics3D.LineColor = lineColor;
                graphics3D.Diameter = lineDiameter;
                graphics3D.IsVisible = isVisible;

                // One notification is raised after all three values are written.
                graphics3D.NotifyChanged();
            }
        }

        public override void RevertChanges()
        {
            // Each property is reassigned only when it differs, so unchanged values raise no
            // notification.
            if (lineColor != graphics3D.LineColor)
                LineColor = graphics3D.LineColor;

            if (lineDiameter != graphics3D.Diameter)
                LineDiameter = graphics3D.Diameter;

            if (isVisible != graphics3D.IsVisible)
                IsVisible = graphics3D.IsVisible;
        }
    }
}
