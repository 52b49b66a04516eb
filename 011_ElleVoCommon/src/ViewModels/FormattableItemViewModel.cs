/*
 * Buffers edits to a FormattableItem. A factory picks the view model class by model type. The base
 * class copies the header name, output flag, format, alignment, selected unit and tag from the
 * model by calling RevertChanges in its constructor. HasChanges, SaveChanges and RevertChanges
 * then compare, write back or restore those values. Subclasses override Format, UnitName and the
 * three edit methods. HasUnit and HasFormat tell the view which editors to show. Tag validation
 * runs through the IDataErrorInfo indexer and the static ValidateTag.
 */
using ElleVo.Common.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ElleVo.Common.ViewModels
{
    /// <summary>
    /// Used to create a view model based on the type of input model.
    /// </summary>
    public class FormattableItemViewModelFactory
    {
        public static FormattableItemViewModel Create(FormattableItem item)
        {
            // IUnitFormattableItem is tested first, so an item that is also a
            // StringFormattableItem gets the unit view model.
            if (item is IUnitFormattableItem)
            {
                return new UnitFormattableItemViewModel(item);
            }
            if (item is StringFormattableItem)
            {
                return new StringFormattableItemViewModel((item as StringFormattableItem));
            }
            return new FormattableItemViewModel(item);
        }
    }

    public class FormattableItemViewModel : BindableObject, IDataErrorInfo
    {
        protected FormattableItem model;
        protected string name;
        private bool output;
        private string format;
        private int? alignment;
        private int? selectedUnit;
        private string tag;

        public FormattableItemViewModel(FormattableItem item)
        {
            model = item;
            HasFormat = true;
            // All fields start at their defaults, so every model value that differs is copied and
            // announced. RevertChanges is virtual, so a subclass override runs here, before the
            // subclass constructor body.
            RevertChanges();
        }

        #region ShouldShow
        public bool HasUnit { get; set; }
        public bool HasFormat { get; set; }
        #endregion

        public FormattableItem Model { get { return model; } }

        public string Type
        {
            get
            {
                return model.Type.ToString();
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value; NotifyOfPropertyChange("Name");
            }
        }

        public bool Output
        {
            get
            {
                return output;
            }
            set
            {
                output = value; NotifyOfPropertyChange("Output");
            }
        }
        public virtual string Format
        {
            get
            {
                return format;
            }
            set
            {
                format = value; NotifyOfPropertyChange("Format");
            }
        }

        public IEnumerable<string> FormatOptions
        {
            get
            {
                return model.FormatOptions;
            }
        }

        public int? Alignment
        {
            get
            {
                return alignment;
            }
            set
            {
                alignment = value; NotifyOfPropertyChange("Alignment");
            }
        }

        public int? SelectedUnit
        {
            get
            {
                return selectedUnit;
            }
            set
            {
                selectedUnit = value; NotifyOfPropertyChange("SelectedUnit");
            }
        }

        /// <summary>
        /// Items without units show "--". UnitFormattableItemViewModel replaces this with the
        /// selected unit's name.
        /// </summary>
        public virtual string UnitName
        {
            get
            {
                return "--";
            }
        }

        public string Tag
        {
            get
            {
                return tag;
            }
            set
            {
                tag = value; NotifyOfPropertyChange("Tag");
            }
        }

        public virtual void SaveChanges()
        {
            if (model.HeaderName != Name)
            {
                model.HeaderName = name;
            }

            if (model.Format != Format)
            {
                model.Format = format;
            }

            // With nullable ints, null equals null and null differs from any value, so clearing an
            // alignment counts as a change.
            if (model.Alignment != Alignment)
            {
                model.Alignment = alignment;
            }

            if (model.Output != Output)
            {
                model.Output = Output;
            }

            if (model.SelectedUnit != SelectedUnit)
            {
                model.SelectedUnit = SelectedUnit;
            }

            if (model.Tag != Tag)
            {
                model.Tag = Tag;
            }
        }

        /// <summary>
        /// Checks the same six properties that SaveChanges writes, returning at the first one that
        /// differs.
        /// </summary>
        public virtual bool HasChanges()
        {
            if (model.HeaderName != Name)
            {
                return true;
            }

            if (model.Format != Format)
            {
                return true;
            }

            if (model.Alignment != Alignment)
            {
                return true;
            }

            if (model.Output != Output)
            {
                return true;
            }

            if (model.SelectedUnit != SelectedUnit)
            {
                return true;
            }

            if (model.Tag != Tag)
            {
                return true;
            }
            return false;
        }

        public virtual void RevertChanges()
        {
            if (model.HeaderName != Name)
            {
                Name = model.HeaderName;
            }

            if (model.Format != Format)
            {
                Format = model.Format;
            }

            if (model.Alignment != Alignment)
            {
                Alignment = model.Alignment;
            }

            if (model.Output != Output)
            {
                Output = model.Output;
            }

            if (model.SelectedUnit != SelectedUnit)
            {
                SelectedUnit = model.SelectedUnit;
            }

            if (model.Tag != Tag)
            {
                Tag = model.Tag;
            }
        }

        #region IDataErrorInfo

        // cheat because we only have one property needing validation
        private bool error;
        /// <summary>
        /// Always empty, so only the per-property messages from the indexer reach the view.
        /// </summary>
        public string Error { get { return string.Empty; } }
        public bool IsError()
        {
            return error;
        }

        [Flags]
        private enum PropertyFields
        {
            Tag = 1
        }

        /// <summary>
        /// Only Tag has a flag. The error field mirrors whether that bit is set.
        /// </summary>
        private PropertyFields propertyError = 0;

        public string this[string property]
        {
            get
            {
                string result = null;

                switch (property)
                {
                    // Only "Tag" is validated. Any other property name returns null.
                    case "Tag":
                        if (!FormattableItemViewModel.ValidateTag(Tag))
                        {
                            result = "Tag must contain only numbers or letters, and must start with a letter";
                            propertyError |= PropertyFields.Tag;
                        }
                        else
                        {
                            propertyError &= ~PropertyFields.Tag;
                        }
                        break;
                }

                error = (int)propertyError > 0;

                return result;
            }
        }

        /// <summary>
        /// Null or empty tags are valid. Otherwise every character must be a letter or digit and
        /// the first must be a letter. For example, "A1" passes, "1A" fails the first-letter test
        /// and "A-1" fails the character test.
        /// </summary>
        public static bool ValidateTag(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return true;
            }

            if (!input.All(c => char.IsLetterOrDigit(c)))
            {
                // All characters must be letters or digits
                return false;
            }

            if (!char.IsLetter(input.First()))
            {
                // First character must be a letter
                return false;
            }

            return true;
        }

        #endregion
    }
}
