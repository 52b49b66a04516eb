namespace ElleVo.BigTextView.Models
{
    using ElleVo.Common.Coordinates;
    using ElleVo.Common.Helpers;
    using ElleVo.Common.Interfaces;
    using ElleVo.Common.Units;
    using System;

    /// <summary>
    /// Geographic 2D object text item
    /// </summary>
    /// <seealso cref="ElleVo.BigTextView.Models.TextItem{ElleVo.Common.Coordinates.Geographic2D}" />
    /// <seealso cref="ElleVo.BigTextView.Models.TextItem{ElleVo.Common.Coordinates.Geographic2D}" />
    public class Geographic2DText : TextItem<Geographic2D>
    {
        /// <summary>
        /// The latitude text
        /// </summary>
        private readonly TextItem<Latitude> latText;

        /// <summary>
        /// The longitude text
        /// </summary>
        private readonly TextItem<Longitude> longText;

        /// <summary>
        /// The crs text
        /// </summary>
        private readonly TextItem<int> crsText;

        /// <summary>
        /// Initializes a new instance of the <see cref="Geographic2DText"/> class.
        /// </summary>
        /// <param name="item">The item.</param>
        public Geographic2DText(IUniqueName item)
            : base(item, (o) => o.ToFormattedString(" "))
        {
            // The child items are given IDs under this item's namespace, so each one can be
            // selected and formatted on its own.
            this.latText = new TextItem<Latitude>(UniqueName.CreateForNamespace(item.Id, "Lat"), (o) => o.ToString());
            this.longText = new TextItem<Longitude>(UniqueName.CreateForNamespace(item.Id, "Long"), (o) => o.ToString());
            this.crsText = new TextItem<int>(UniqueName.CreateForNamespace(item.Id, "CRS"), (o) => o.ToString());
            this.AddItem(this.latText);
            this.AddItem(this.longText);
            this.AddItem(this.crsText);
        }

        /// <summary>
        /// Updates the data.
        /// </summary>
        /// <param name="systemTime">The system time.</param>
        /// <param name="item">The item.</param>
        public override void UpdateData(TimeSpan systemTime, Geographic2D item)
        {
            this.latText.UpdateData(systemTime, item.Lat);
            this.longText.UpdateData(systemTime, item.Lon);
            this.crsText.UpdateData(systemTime, item.CrsCode);
            // The children are updated first and the combined value last. Every part gets the same
            // timestamp, so all of them go stale together.
            base.UpdateData(systemTime, item);
        }
    }
}
