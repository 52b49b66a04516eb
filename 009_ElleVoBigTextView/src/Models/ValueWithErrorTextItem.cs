/*
 * Shows a value with a child "Sigma" text item; the three-argument update stamps both with the
 * same system time, so they go stale together.
 */
namespace ElleVo.BigTextView.Models
{
    using ElleVo.Common.Helpers;
    using ElleVo.Common.Interfaces;
    using System;

    public class ValueWithErrorTextItem<T> : TextItem<T>
    {
        private readonly TextItem<T> sigmaText;
        public ValueWithErrorTextItem(IUniqueName item) : base(item)
        {
        }

        public ValueWithErrorTextItem(IUniqueName item, Func<T, string> toString)
            : this(item)
        {
            if ( toString == null )
            {
                throw new ArgumentNullException("toString");
            }

            this.defaultToString = toString;
            // The sigma child uses the value's formatter, so value and error show in the same
            // format.
            this.sigmaText = new TextItem<T>(UniqueName.CreateForNamespace(this.Id, "Sigma"), toString);
            this.AddItem(this.sigmaText);
            this.IsSelectable = true;
        }

        /// <summary>
        /// The inherited two-argument UpdateData still works but leaves sigma unchanged.
        /// </summary>
        public void UpdateData(TimeSpan systemTime, T value, T sigma)
        {
            base.UpdateData(systemTime, value);
            this.sigmaText.UpdateData(systemTime, sigma);
        }
    }
}
