/*
 * Edits a string formattable item. It hides the format editor, always shows "--" as the format,
 * and limits saving, change checks and reverting to the header name, output flag and tag. Format,
 * alignment and selected unit are therefore neither compared with nor written to the model.
 */
namespace ElleVo.Common.ViewModels
{
    public class StringFormattableItemViewModel : FormattableItemViewModel
    {
        public StringFormattableItemViewModel(StringFormattableItem formattable)
            : base(formattable)
        {
            // Runs after the base constructor has set HasFormat to true.
            HasFormat = false;
        }

        public override string Format
        {
            get
            {
                // The stored format is never shown. The setter still writes the base field.
                return "--";
            }
            set
            {
                base.Format = value;
            }
        }

        /// <summary>
        /// Save changes to the model for the ViewModel properties that apply to string formattables.
        /// </summary>
        public override void SaveChanges()
        {
            if (model.HeaderName != this.Name)
            {
                // Writes the backing field, which holds the same value as Name.
                model.HeaderName = this.name;
            }

            if (model.Output != this.Output)
            {
                model.Output = this.Output;
            }

            if (model.Tag != this.Tag)
            {
                model.Tag = this.Tag;
            }
        }

        public override bool HasChanges()
        {
            if (model.HeaderName != this.Name)
            {
                return true;
            }

            if (model.Output != this.Output)
            {
                return true;
            }

            if (model.Tag != this.Tag)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// This override also runs from the base constructor, so only the header name, output flag
        /// and tag are copied into a new string item.
        /// </summary>
        public override void RevertChanges()
        {
            if (model.HeaderName != this.Name)
            {
                Name = model.HeaderName;
            }

            if (model.Output != this.Output)
            {
                Output = model.Output;
            }

            if (model.Tag != this.Tag)
            {
                Tag = model.Tag;
            }
        }
    }
}
