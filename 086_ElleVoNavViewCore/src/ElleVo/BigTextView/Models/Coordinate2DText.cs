/*
 * Shows one 2D position as grouped text in up to three forms: geographic, projected and,
 * optionally, geographic in a target CRS chosen at runtime. Each UpdateData overload takes
 * whichever form the caller has. It derives the other form with the supplied conversion, or takes
 * both forms directly, and pushes them to the child items with the same system time. The
 * transformed child exists only when a target CRS function is passed to the constructor, so every
 * update calls it null-conditionally.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics;
using System;

namespace ElleVo.BigTextView.Models
{
    public class Coordinate2DText : TextItem
    {
        /// <summary>
        /// Child items are created once in the constructor and added in the order geographic,
        /// projected, then transformed.
        /// </summary>
        private readonly Geographic2DText geographic2DText;
        private readonly Projected2DText projected2DText;
        /// <summary>
        /// Null unless a target CRS function was supplied.
        /// </summary>
        private readonly TransformGeographic2DText wgs84Text;

        public Coordinate2DText(IUniqueName item, Func<IGeographic2DCrs> targetGeographic2DCrsFunc = null) : base(item)
        {
            geographic2DText = new Geographic2DText(UniqueName.CreateForNamespace(item.Id, "Geographic 2D"));
            projected2DText = new Projected2DText(UniqueName.CreateForNamespace(item.Id, "Projected 2D"));
            AddItem(geographic2DText);
            AddItem(projected2DText);

            if (targetGeographic2DCrsFunc != null)
            {
                // The label is a DynamicUniqueName whose text reads CrsName from the function each
                // time, so the shown name follows a change of target CRS without rebuilding the
                // item.
                wgs84Text = new TransformGeographic2DText(DynamicUniqueName.CreateForNamespace(item.Id, "WGS 84", () => targetGeographic2DCrsFunc().CrsName), targetGeographic2DCrsFunc);
                AddItem(wgs84Text);
            }
        }

        /// <summary>
        /// The projected text is derived from the geographic input. The transformed child receives
        /// the geographic input as the working-frame position.
        /// </summary>
        public void UpdateData(TimeSpan systemTime, Geographic2D item, Func<Geographic2D, Projected2D> conversion)
        {
            geographic2DText.UpdateData(systemTime, item);
            projected2DText.UpdateData(systemTime, conversion(item));
            wgs84Text?.UpdateData(systemTime, item);
        }

        /// <summary>
        /// Used when both forms are already known, so no conversion runs.
        /// </summary>
        public void UpdateData(TimeSpan systemTime, Geographic2D geographic2D, Projected2D projected2D)
        {
            geographic2DText.UpdateData(systemTime, geographic2D);
            projected2DText.UpdateData(systemTime, projected2D);
            wgs84Text?.UpdateData(systemTime, geographic2D);
        }

        /// <summary>
        /// The geographic text is derived from the projected input. When the transformed child
        /// exists, conversion is called twice per update, once for each consumer.
        /// </summary>
        public void UpdateData(TimeSpan systemTime, Projected2D item, Func<Projected2D, Geographic2D> conversion)
        {
            projected2DText.UpdateData(systemTime, item);
            geographic2DText.UpdateData(systemTime, conversion(item));
            wgs84Text?.UpdateData(systemTime, conversion(item));
        }
    }
}
