/*
 * Edits a Geographic2D formatter. It reuses MultiFormatterViewModel for the output items, their
 * order and the statistics option, and adds a pending horizontal CRS. The CRS choices come from
 * the geodesy singleton's horizontal systems. HasChanges compares the pending CRS with the
 * formatter's, SaveChanges writes it unconditionally, and RevertChanges reloads it; each then
 * calls the base override.
 */
using System.Collections.Generic;
using ElleVo.DataArchive.Query.Models;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Units;
using ElleVo.Framework;

namespace ElleVo.DataArchive.Query.Formatters.ViewModels {
    using DataModels;

    internal class Geographic2DFormatterViewModel
      : MultiFormatterViewModel<Geographic2DObservation, Geographic2DObs>
    {
        private IHorizontalCrs horizontalCrs;

        public Geographic2DFormatterViewModel(Geographic2DFormatter dataFormatter)
          : base(dataFormatter)
        {
            // Overrides the formatter's display name that the base constructor assigned.
            DisplayName = "Geographic2D Format";
            HorizontalCrs = dataFormatter.HorizontalCrs;
            // The base constructor already invoked this override once; this call reloads the CRS
            // and rebuilds the item list again.
            RevertChanges();
        }

        private Geographic2DFormatter Geographic2DFormatter
        {
            get { return Formatter as Geographic2DFormatter; }
        }

        public System.Collections.Generic.IEnumerable<IHorizontalCrs> AvailableCRSs
        {
            get { return Geodesy.Instance.HorizontalSystems; }
        }

        public IHorizontalCrs HorizontalCrs
        {
            get { return horizontalCrs; }
            set
            {
                // Only a different CRS raises the notice.
                if (value != horizontalCrs)
                {
                    horizontalCrs = value;
                    NotifyOfPropertyChange("HorizontalCrs");
                }
            }
        }

        public override bool HasChanges()
        {
            if (Geographic2DFormatter.HorizontalCrs != HorizontalCrs)
                return true;
            return base.HasChanges();
        }

        public override void SaveChanges()
        {
            Geographic2DFormatter.HorizontalCrs = HorizontalCrs;
            base.SaveChanges();
        }

        public override void RevertChanges()
        {
            HorizontalCrs = Geographic2DFormatter.HorizontalCrs;
            base.RevertChanges();
        }
    }
}
