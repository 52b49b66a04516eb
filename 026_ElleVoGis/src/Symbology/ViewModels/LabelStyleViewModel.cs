/*
 * Wraps a LabelStyle for property-grid editing. The visibility scale range and enabled flag pass
 * straight through to the model, and the label's text style and placement each get a child view
 * model created once in the constructor. ScaleValidator supplies the data-annotation check used on
 * the scale properties here and in VectorStyleViewModel.
 */
namespace ElleVo.Gis.Symbology.ViewModels
{
    #region Using Directives

    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;

    using Caliburn.Micro;

    #endregion

    class LabelStyleViewModel : Screen
    {
        readonly LabelStyle _labelStyle;
        bool enabled;

        public LabelStyleViewModel(LabelStyle labelStyle)
        {
            DisplayName = LocalizedResources.Strings.LabelStyle;
            _labelStyle = labelStyle;

            TextStyleViewModel = new TextStyleViewModel(labelStyle.TextStyle);
            TextPlacementViewModel = new TextPlacementViewModel(labelStyle.TextPlacement);
        }

        public TextStyleViewModel TextStyleViewModel { get; private set; }
        public TextPlacementViewModel TextPlacementViewModel { get; private set; }

        /// <summary>
        /// The annotation only reports a negative value to whatever runs data-annotation
        /// validation; the setter stores any value unchanged.
        /// </summary>
        [Category("Visiblity")]
        [DisplayName("Minimum Scale")]
        [CustomValidation(typeof(ScaleValidator), "IsScaleValid")]
        public double MinVisible
        {
            get { return _labelStyle.MinVisible; }
            set { _labelStyle.MinVisible = value; }
        }

        bool IsPositive(double value)
        {
            return value > 0.0;
        }

        /// <summary>
        /// Checked on its own by the same validator as MinVisible; the two values are not compared
        /// with each other.
        /// </summary>
        [Category("Visiblity")]
        [DisplayName("Maximum Scale")]
        [CustomValidation(typeof(ScaleValidator), "IsScaleValid")]
        public double MaxVisible
        {
            get
            {
                return _labelStyle.MaxVisible;
            }
            set
            {
                _labelStyle.MaxVisible = value;
            }
        }

        [Category("Visiblity")]
        [DisplayName("Enabled")]
        public bool Enabled
        {
            // Reads and writes the model's flag directly.
            get { return _labelStyle.Enabled; }
            set { _labelStyle.Enabled = value; }
        }
    }

    /// <summary>
    /// Static and public in the shape CustomValidation calls: the value, then a ValidationContext.
    /// </summary>
    public class ScaleValidator
    {
        public static ValidationResult IsScaleValid(double scaleToValidate, ValidationContext context)
        {
            // Only values below zero fail: -1 fails, 0 passes, and NaN also passes because the
            // comparison is false.
            if (scaleToValidate < 0.0) return new ValidationResult("Scale must be a positive value");
            return ValidationResult.Success;
        }
    }
}
