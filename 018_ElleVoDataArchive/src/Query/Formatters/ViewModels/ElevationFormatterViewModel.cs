/*
 * Adds an output-depth switch to the unit and format editing that BasicUnitFormatterViewModel does
 * for elevation observations. The pending flag lives in outputDepth. SaveChanges, RevertChanges
 * and HasChanges each handle the flag first and then pass on to the base overrides, so the unit
 * and format are handled in the same call.
 */
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Query.Formatters.ViewModels;
using ElleVo.DataArchive.Query.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.Query.Formatters.ViewModels {
    internal class ElevationFormatterViewModel : BasicUnitFormatterViewModel<ElevationObservation, ElevationObs>
    {
        private bool outputDepth;

        public ElevationFormatterViewModel(ElevationFormatter formatter)
          : base(formatter)
        {
            // The base constructor loads only units and format, so this pulls OutputDepth from the
            // formatter; the field starts false and is copied only when the formatter holds true.
            RevertChanges();
        }

        private ElevationFormatter ElevationFormatter
        {
            get { return Formatter as ElevationFormatter; }
        }

        public bool OutputDepth
        {
            get { return outputDepth; }
            set
            {
                // Unlike Units, every assignment raises the notice, even when the value is
                // unchanged.
                outputDepth = value;
                NotifyOfPropertyChange("OutputDepth");
            }
        }

        public override void SaveChanges()
        {
            if(ElevationFormatter.OutputDepth != OutputDepth)
            {
                ElevationFormatter.OutputDepth = OutputDepth;
            }
            base.SaveChanges();
        }

        public override void RevertChanges()
        {
            if(ElevationFormatter.OutputDepth != OutputDepth)
            {
                // Assigned only when it differs, so reverting an unchanged flag raises no notice.
                OutputDepth = ElevationFormatter.OutputDepth;
            }
            base.RevertChanges();
        }

        public override bool HasChanges()
        {
            if(ElevationFormatter.OutputDepth != OutputDepth)
            {
                return true;
            }
            return base.HasChanges();
        }
    }
}
