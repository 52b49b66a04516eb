/*
 * Edits an event observation formatter. The item list, reordering and statistics option come from
 * MultiFormatterViewModel. This class adds a pending horizontal coordinate reference system,
 * chosen from the geodesy singleton's list of horizontal systems. The pending CRS is compared
 * with, written to and reloaded from the formatter in HasChanges, SaveChanges and RevertChanges,
 * each time ahead of the base work.
 */
using System.Collections.Generic;
using ElleVo.DataArchive.Query.Models;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.Query.Formatters.ViewModels {
    using DataModels;

    internal class EventFormatterViewModel
      : MultiFormatterViewModel<EventObservation, EventObs>
    {
        private IHorizontalCrs horizontalCrs;

        public EventFormatterViewModel(EventObservationFormatter dataFormatter)
          : base(dataFormatter)
        {
            // Runs after the base constructor, so it replaces the DisplayName that the base copied
            // from the formatter.
            DisplayName = "Event Format";
            HorizontalCrs = dataFormatter.HorizontalCrs;
            // The base constructor's RevertChanges call already ran this override before this
            // body; this call rebuilds the items and CRS from the formatter once more.
            RevertChanges();
        }

        private EventObservationFormatter EventFormatter
        {
            get { return Formatter as EventObservationFormatter; }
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
                if (value != horizontalCrs)
                {
                    horizontalCrs = value;
                    NotifyOfPropertyChange("HorizontalCrs");
                }
            }
        }

        public override bool HasChanges()
        {
            if (EventFormatter.HorizontalCrs != HorizontalCrs)
                return true;
            return base.HasChanges();
        }

        public override void SaveChanges()
        {
            // Written without comparing, before the base saves the items and signals that the
            // formatter changed.
            EventFormatter.HorizontalCrs = HorizontalCrs;
            base.SaveChanges();
        }

        public override void RevertChanges()
        {
            HorizontalCrs = EventFormatter.HorizontalCrs;
            base.RevertChanges();
        }
    }
}
