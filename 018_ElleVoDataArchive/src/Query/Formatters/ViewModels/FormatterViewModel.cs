/*
 * Holds an editable copy of a Formatter's header name, tag (the formatter's VariableName), number
 * format and statistic flags, so a dialog can change them and then either keep or discard the
 * changes. The constructor calls RevertChanges to fill the copy from the formatter. HasChanges
 * compares the copy with the formatter, SaveChanges writes it back and raises FormatterChanged,
 * and RevertChanges loads the formatter's values again. The IDataErrorInfo indexer checks the tag
 * and records the outcome in bit flags that IsError reports.
 */
using System;
using System.ComponentModel;
using System.Linq;
using ElleVo.DataArchive.Query.Models;
using ElleVo.Framework;

namespace ElleVo.DataArchive.Query.Formatters.ViewModels
{
    internal abstract class FormatterViewModel : SaveableScreen, IDataErrorInfo
    {
        /// <summary>
        /// The formatter being edited; the header, tag, format and statOption fields below are
        /// checked against its properties to detect changes.
        /// </summary>
        private Formatter formatter;
        private string header;
        private string tag;
        private string format;
        /// <summary>
        /// A bit set of StatOption values; the four Has... properties each set or clear one bit. It
        /// is protected, so derived view models can read or replace it directly.
        /// </summary>
        protected StatOption statOption;

        public FormatterViewModel(Formatter formatter, DialogButtons buttons = DialogButtons.OkCancelApply)
            : base(buttons)
        {
            DisplayName = formatter.DisplayName;
            // These defaults are set before RevertChanges runs; a derived constructor runs after
            // this one and can change them.
            IsSingleFormatter = true;
            HasUnits = true;
            this.formatter = formatter;

            // This must be the last step, after formatter is assigned, so that HasChanges returns
            // false right after construction.
            RevertChanges();
        }

        public bool IsSingleFormatter { get; set; }
        public bool HasUnits { get; set; }
        public virtual string UnitName
        {
            get { return "--"; }
        }

        public Formatter Formatter
        {
            get { return formatter; }
        }

        public string Name
        {
            get { return formatter.Name; }
        }

        public string Path
        {
            get { return formatter.Path; }
        }

        public virtual string Header
        {
            get { return header; }

            set
            {
                header = value;
                NotifyOfPropertyChange(() => Header);
            }
        }

        /// <summary>
        /// No object-level error is reported; the only per-property message comes from the indexer
        /// below.
        /// </summary>
        public string Error => null;

        public virtual string Tag
        {
            get { return tag; }

            set
            {
                tag = value;
                // Setting Tag raises FormatterChanged at once, before SaveChanges, rather than a
                // property notification for Tag.
                NotifyFormatterChanged();
            }
        }

        public virtual string Format
        {
            get { return format; }

            set
            {
                format = value;
                NotifyOfPropertyChange(() => Format);
            }
        }

        public bool HasAverage
        {
            // Example: with statOption Average|Max, setting HasMin to true gives Average|Min|Max,
            // and setting HasMax to false clears only the Max bit with & ~Max, giving Average|Min.
            get { return statOption.HasFlag(StatOption.Average); }

            set
            {
                if (value)
                {
                    statOption |= StatOption.Average;
                }
                else
                {
                    statOption = statOption & ~StatOption.Average;
                }

                NotifyOfPropertyChange(() => HasAverage);
            }
        }

        public bool HasMin
        {
            get { return statOption.HasFlag(StatOption.Min); }

            set
            {
                if (value)
                {
                    statOption |= StatOption.Min;
                }
                else
                {
                    statOption = statOption & ~StatOption.Min;
                }

                NotifyOfPropertyChange(() => HasMin);
            }
        }

        public bool HasMax
        {
            get { return statOption.HasFlag(StatOption.Max); }

            set
            {
                if (value)
                {
                    statOption |= StatOption.Max;
                }
                else
                {
                    statOption = statOption & ~StatOption.Max;
                }

                NotifyOfPropertyChange(() => HasMax);
            }
        }

        public bool HasStandardDeviation
        {
            get { return statOption.HasFlag(StatOption.StandardDeviation); }

            set
            {
                if (value)
                {
                    statOption |= StatOption.StandardDeviation;
                }
                else
                {
                    statOption = statOption & ~StatOption.StandardDeviation;
                }

                NotifyOfPropertyChange(() => HasStandardDeviation);
            }
        }

        public event EventHandler<EventArgs> FormatterChanged;

        public void NotifyFormatterChanged()
        {
            // Copying the delegate to a local means an unsubscribe between the null check and the
            // call cannot leave a null handler to invoke.
            var handler = FormatterChanged;
            if (handler != null)
            {
                // Any exception from a handler is discarded, so SaveChanges still completes;
                // handlers after the one that threw are not called.
                try
                {
                    handler(this, EventArgs.Empty);
                }
                catch
                {
                }
            }
        }

        public override bool HasChanges()
        {
            // Stops at the first difference; string fields use value equality, so null and ""
            // count as different.
            if (header != formatter.HeaderName)
            {
                return true;
            }

            if (tag != formatter.VariableName)
            {
                return true;
            }

            if (format != formatter.Format)
            {
                return true;
            }

            if (statOption != formatter.StatOption)
            {
                return true;
            }

            return false;
        }

        public override void SaveChanges()
        {
            if (header != formatter.HeaderName)
            {
                formatter.HeaderName = header;
            }

            if (format != formatter.Format)
            {
                // Format returns the same field as format, so this writes the edited value.
                formatter.Format = Format;
            }

            if (tag != formatter.VariableName)
            {
                formatter.VariableName = Tag;
            }

            // StatOption is written even when it has not changed, and FormatterChanged is raised
            // on every save.
            formatter.StatOption = statOption;
            NotifyFormatterChanged();
        }

        public override void RevertChanges()
        {
            if (header != formatter.HeaderName)
            {
                // Header and Format are set through their setters, so each raises its own change
                // notification.
                Header = formatter.HeaderName;
            }

            if (format != formatter.Format)
            {
                Format = formatter.Format;
            }

            if (tag != formatter.VariableName)
            {
                // tag and statOption are written to the fields directly, so FormatterChanged is
                // not raised and neither gets a notification of its own; they depend on the
                // closing Refresh call.
                tag = formatter.VariableName;
            }

            if (statOption != formatter.StatOption)
            {
                statOption = formatter.StatOption;
            }

            Refresh();
        }

        [Flags]
        private enum PropertyFields
        {
            Tag = 1 << 0,
        }

        /// <summary>
        /// One bit per property that is failing validation; Tag is the only one so far.
        /// </summary>
        private PropertyFields propertyError = 0;
        private bool error;

        public bool IsError()
        {
            return error;
        }

        public string this[string property]
        {
            get
            {
                string result = null;

                // Only "Tag" is validated. For any other name the result is null, and the error
                // flag is recomputed from the bits already set.
                if (property == "Tag")
                {
                    if (!ValidateTag(Tag))
                    {
                        result = "Tag must contain only numbers or letters, and must start with a letter";
                        propertyError |= PropertyFields.Tag;
                    }
                    else
                    {
                        propertyError &= ~PropertyFields.Tag;
                    }
                }

                // IsError returns this value, so it reflects the last time the indexer ran, not a
                // fresh check.
                error = (int)propertyError > 0;

                return result;
            }
        }

        public static bool ValidateTag(string input)
        {
            // A null or empty tag is accepted. "a1" passes, "1a" fails the first-letter test, and
            // "a_b" fails the letter-or-digit test; Unicode letters are accepted.
            if (string.IsNullOrEmpty(input))
            {
                return true;
            }

            if (!input.All(c => char.IsLetterOrDigit(c)))
            {
                return false;
            }

            if (!char.IsLetter(input.First()))
            {
                return false;
            }

            return true;
        }
    }
}
