/*
 * Edits the 3D graphics settings of a guidance calculation in a save-or-cancel dialog. The six
 * editable values live in local fields. RevertChanges loads them from the Graphics3D object,
 * HasChanges compares them with it, and SaveChanges writes them back. Nothing reaches the
 * Graphics3D object until SaveChanges runs, so cancelling only has to discard the fields. Each
 * setter raises a change notification so bound controls follow the edits.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.Maps.ViewModels;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;
using Caliburn.Micro;
using System.Windows.Media;
using ElleVo.Common.Units;
using System.Windows.Media.Media3D;
namespace ElleVo.Guidance.ViewModels
{
	public class ConfigureCalculationGraphics3DViewModel : SaveableScreen
	{
		private readonly Graphics3D graphics3D;
		private Color lineColor;
		private Length lineDiameter;
		private bool isVisible;
		private Color textColor;
		private double textSize;
		private string labelTemplate;


		public ConfigureCalculationGraphics3DViewModel(Graphics3D graphics3D) : base(DialogButtons.SaveCancel)
		{
			this.graphics3D = graphics3D;
			// Loads the working copy from graphics3D, so it must come after the field is assigned;
			// because RevertChanges goes through the property setters, the loaded values are also
			// announced to bindings.
			RevertChanges();
		}

		#region PROPS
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

		public Color TextColor
		{
			get { return textColor; }
			set
			{
				textColor = value;
				NotifyOfPropertyChange("TextColor");
			}
		}

		public double TextSize
		{
			get { return textSize; }
			set
			{
				textSize = value;
				NotifyOfPropertyChange("TextSize");
			}
		}

		public string LabelTemplate
		{
			get { return labelTemplate; }
			set
			{
				labelTemplate = value;
				NotifyOfPropertyChange("LabelTemplate");
			}
		}

		public string LabelTemplateToolTip
		{ 
			get
			{
                // Rebuilt on every read: a header line, then one line per entry of
                // PointToPointGuidance.AvailableAttributes in its ToString form.
                System.Text.StringBuilder replacements = new System.Text.StringBuilder();

                replacements.AppendLine("Available replacements that can be used in label templates:");

                foreach (var item in PointToPointGuidance.AvailableAttributes)
                {
                    replacements.AppendLine(item.ToString());
                }

                return replacements.ToString();
            }
		}
		#endregion

		#region OVERRIDES
		/// <summary>
		/// Returns true as soon as any working value differs from graphics3D; the template is
		/// compared as a string, so a null template and an empty one count as different.
		/// </summary>
		public override bool HasChanges()
		{
			if (lineColor != graphics3D.LineColor)
				return true;

			if (lineDiameter != graphics3D.Diameter)
				return true;

			if (isVisible != graphics3D.IsVisible)
				return true;

			if (isVisible != graphics3D.IsVisible)
				return true;

			if (textColor != graphics3D.TextColor)
				return true;

			if (textSize != graphics3D.TextSize)
				return true;

			if (LabelTemplate != graphics3D.LabelTemplate)
				return true;

			return false;
		}

		/// <summary>
		/// Copies back only the values that differ, so unchanged settings are not reassigned on
		/// graphics3D.
		/// </summary>
		public override void SaveChanges()
		{
			if (lineColor != graphics3D.LineColor)
				graphics3D.LineColor = lineColor;

			if (lineDiameter != graphics3D.Diameter)
				graphics3D.Diameter = lineDiameter;

			if (isVisible != graphics3D.IsVisible)
				graphics3D.IsVisible = isVisible;

			if (textColor != graphics3D.TextColor)
				graphics3D.TextColor = TextColor;

			if (textSize != graphics3D.TextSize)
				graphics3D.TextSize = TextSize;

			if (labelTemplate != graphics3D.LabelTemplate)
				graphics3D.LabelTemplate = labelTemplate;
		}

		/// <summary>
		/// Assigns through the properties so each restored value raises its notification, and skips
		/// values that already match; at construction the fields hold type defaults, so for example
		/// a false isVisible against a false IsVisible is left as it is.
		/// </summary>
		public override void RevertChanges()
		{
			if (lineColor != graphics3D.LineColor)
				LineColor = graphics3D.LineColor;

			if (lineDiameter != graphics3D.Diameter)
				LineDiameter = graphics3D.Diameter;

			if (isVisible != graphics3D.IsVisible)			
				IsVisible = graphics3D.IsVisible;			

			if (TextColor != graphics3D.TextColor)
				TextColor = graphics3D.TextColor;

			if (TextSize != graphics3D.TextSize)
				TextSize = graphics3D.TextSize;

			if (LabelTemplate != graphics3D.LabelTemplate)
				LabelTemplate = graphics3D.LabelTemplate;
		}
		#endregion
	}
}
