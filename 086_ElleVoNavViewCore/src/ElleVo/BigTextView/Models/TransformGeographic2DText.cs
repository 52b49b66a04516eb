/*
 * Shows a working-frame geographic position re-expressed in a target geographic CRS, as latitude,
 * longitude and CRS code lines. UpdateData wraps the transform in a single Lazy that is shared by
 * all three children. The transform therefore runs at most once per update, and only when a
 * child's formatter reads Value. The target CRS is fetched through the function at that moment,
 * not at construction.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Helpers;
using ElleVo.Geodetics;
using System;

namespace ElleVo.BigTextView.Models
{
    public class TransformGeographic2DText : TextItem
    {
        private readonly TextItem<Lazy<Geographic2D>> latText;
        private readonly TextItem<Lazy<Geographic2D>> longText;
        private readonly TextItem<Lazy<Geographic2D>> crsText;
        private readonly Func<IGeographic2DCrs> targetGeographic2DCrsFunc;

        public TransformGeographic2DText(IUniqueName item, Func<IGeographic2DCrs> targetGeographic2DCrsFunc) : base(item)
        {
            // Each formatter reads Value, and the first read triggers the transform for all three
            // lines.
            latText = new TextItem<Lazy<Geographic2D>>(UniqueName.CreateForNamespace(item.Id, "Lat"), o => o.Value.Lat.ToString());
            longText = new TextItem<Lazy<Geographic2D>>(UniqueName.CreateForNamespace(item.Id, "Long"), o => o.Value.Lon.ToString());
            crsText = new TextItem<Lazy<Geographic2D>>(UniqueName.CreateForNamespace(item.Id, "CRS"), o => o.Value.CrsCode.ToString());
            this.targetGeographic2DCrsFunc = targetGeographic2DCrsFunc;

            AddItem(latText);
            AddItem(longText);
            AddItem(crsText);
        }

        public void UpdateData(TimeSpan systemTime, Geographic2D working)
        {
            // A new Lazy is made on every update, so a cached result never carries over to the
            // next position. The target CRS is resolved only when the value is first read.
            var lazy = new Lazy<Geographic2D>(() => targetGeographic2DCrsFunc().FromWorking(working));
            latText.UpdateData(systemTime, lazy);
            longText.UpdateData(systemTime, lazy);
            crsText.UpdateData(systemTime, lazy);
        }
    }
}
