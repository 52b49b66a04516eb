using System.Linq;
using System.Windows;
using System.Windows.Media;
using ElleVo.Common.Cad;
using ElleVo.Common.Units;
using ElleVo.Geodetics;

namespace ElleVo.NavViewCore.Visualizations.ViewModels
{
    public partial class ConfigureVectorObjectViewModel
    {
        /// <summary>
        /// Shows the loaded drawing on the local map as it will be placed (the object's offsets,
        /// rotation, scales and unit into the working projection) and takes its width and height
        /// from the placed drawing. The previous preview is removed first; with no drawing loaded
        /// nothing is shown and the size is empty.
        /// </summary>
        private void UpdateDisplay()
        {
            displayLayer?.Dispose();
            displayLayer = null;

            if (cadEntities == null || cadEntities.Count == 0)
            {
                Width = Length.Empty;
                Height = Length.Empty;
                return;
            }

            var transform = model.CreateTransform(Geodesy.Instance.Working);
            var placed = cadEntities.Select(transform.Transform).ToList();

            var bounds = Rect.Empty;
            foreach (var entity in placed)
            {
                bounds.Union(entity.Bounds);
            }

            Width = bounds.IsEmpty ? Length.Empty : Length.FromProjected2D(bounds.Width);
            Height = bounds.IsEmpty ? Length.Empty : Length.FromProjected2D(bounds.Height);

            var layer = new CadLayer(placed);
            displayLayer = LocalMap?.AddCadLayer(layer.Entities, model.FileName, Colors.Red, 1.0);
        }

        /// <summary>
        /// The preview leaves the local map when the dialog closes.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);

            if (close)
            {
                displayLayer?.Dispose();
                displayLayer = null;
            }
        }
    }
}
