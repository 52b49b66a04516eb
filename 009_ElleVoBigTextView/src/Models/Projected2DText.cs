namespace ElleVo.BigTextView.Models
{
    using ElleVo.Common;
    using ElleVo.Common.Coordinates;
    using ElleVo.Common.Helpers;
    using ElleVo.Common.Interfaces;
    using ElleVo.Common.Units;
    using System;

    /// <summary>
    /// Projected 2D object text item
    /// </summary>
    /// <seealso cref="ElleVo.BigTextView.Models.TextItem{ElleVo.Common.Coordinates.Projected2D}" />
    /// <seealso cref="ElleVo.BigTextView.Models.TextItem{ElleVo.Common.Coordinates.Projected2D}" />
    public class Projected2DText : TextItem<Projected2D>
    {
        /// <summary>
        /// The east text
        /// </summary>
        private readonly TextItem<Length> eastText;

        /// <summary>
        /// The north text
        /// </summary>
        private readonly TextItem<Length> northText;

        /// <summary>
        /// The crs text
        /// </summary>
        private readonly TextItem<int> crsText;

        /// <summary>
        /// Initializes a new instance of the <see cref="Projected2DText"/> class.
        /// </summary>
        /// <param name="item">The item.</param>
        public Projected2DText(IUniqueName item)
            : base(item, (o) => o.ToFormattedString(", "))
        {
            this.eastText = new TextItem<Length>(UniqueName.CreateForNamespace(item.Id, "East"), (o) => o.ToProjected2DString());
            this.northText = new TextItem<Length>(UniqueName.CreateForNamespace(item.Id, "North"), (o) => o.ToProjected2DString());
            this.crsText = new TextItem<int>(UniqueName.CreateForNamespace(item.Id, "CRS"), (o) => o.ToString());
            // While positions are hidden, users cannot override the easting and northing formats,
            // so the formatter chosen here always applies.
            if ( SecurityViewModel.HidePosition )
            {
                this.eastText.AllowFormatOverride = false;
                this.northText.AllowFormatOverride = false;
            }

            this.AddItem(this.eastText);
            this.AddItem(this.northText);
            this.AddItem(this.crsText);
        }

        /// <summary>
        /// Updates the data.
        /// </summary>
        /// <param name="systemTime">The system time.</param>
        /// <param name="item">The item.</param>
        public override void UpdateData(TimeSpan systemTime, Projected2D item)
        {
            // The combined item shares one timestamp with the easting, northing and CRS code, so
            // they age and go stale together.
            this.eastText.UpdateData(systemTime, item.Easting);
            this.northText.UpdateData(systemTime, item.Northing);
            this.crsText.UpdateData(systemTime, item.CrsCode);
            base.UpdateData(systemTime, item);
        }
    }
}
