namespace ElleVo.BigTextView.Models
{
    using ElleVo.Common.Coordinates;
    using ElleVo.Common.Helpers;
    using ElleVo.Common.Interfaces;
    using ElleVo.Common.Units;
    using System;

    /// <summary>
    /// An Engineering3D text item
    /// </summary>
    /// <seealso cref="ElleVo.BigTextView.Models.TextItem{ElleVo.Common.Coordinates.Engineering3D}" />
    /// <seealso cref="ElleVo.BigTextView.Models.TextItem{ElleVo.Common.Coordinates.Engineering3D}" />
    public class Engineering3DText : TextItem<Engineering3D>
    {
        /// <summary>
        /// The metres text
        /// </summary>
        private readonly UnitPoint3DText metresText;

        /// <summary>
        /// The feet text
        /// </summary>
        private readonly UnitPoint3DText feetText;

        /// <summary>
        /// Initializes a new instance of the <see cref="Engineering3DText"/> class.
        /// </summary>
        /// <param name="item">The item.</param>
        public Engineering3DText(IUniqueName item)
            : base(item, (o) => o.ToFormattedString(", "))
        {
            // The same point is shown twice, once in metres and once in feet. Each child is given
            // the full 3D value and handles its own unit conversion.
            this.metresText = new UnitPoint3DText(UniqueName.CreateForNamespace(item.Id, "Metres"), LengthUnit.Metre);
            this.feetText = new UnitPoint3DText(UniqueName.CreateForNamespace(item.Id, "Feet"), LengthUnit.Foot);
            this.AddItem(this.metresText);
            this.AddItem(this.feetText);
        }

        /// <summary>
        /// Updates the data.
        /// </summary>
        /// <param name="systemTime">The system time.</param>
        /// <param name="item">The item.</param>
        public override void UpdateData(TimeSpan systemTime, Engineering3D item)
        {
            this.metresText.UpdateData(systemTime, item);
            this.feetText.UpdateData(systemTime, item);
            base.UpdateData(systemTime, item);
        }
    }
}
