/*
 * OK/Cancel dialog state for publishing tides, holding the tide service, interval text and a list
 * of tide sources. The list gets at most one source, resolved from the IoC container, and that
 * source also becomes the selection. SaveChanges and RevertChanges do nothing, and HasChanges is
 * always false.
 */
using System.Linq;

namespace ElleVo.Surface.Tides.ViewModels
{
    public class TidePublisherViewModel : ElleVo.Framework.SaveableWindow
    {
        private ElleVo.Surface.Tides.Models.ITideService tideService;

        public TidePublisherViewModel(ElleVo.Surface.Tides.Models.ITideService tideService)
            : base(ElleVo.Framework.DialogButtons.OkCancel)
        {
            this.tideService = tideService;
            // The interval is kept as display text, not a TimeSpan.
            PublishInterval = "15sec";
            TideSources = new System.Collections.Generic.List<ElleVo.NavViewCore.Tides.ITideSource>();

            // Any resolution failure is swallowed, leaving TideSources empty and
            // SelectedTideSource null.
            try
            {
                var source = Caliburn.Micro.IoC.Get<ElleVo.NavViewCore.Tides.ITideSource>();
                if (source is not null)
                {
                    TideSources.Add(source);
                }

                SelectedTideSource = TideSources.FirstOrDefault();
            }
            catch
            {
                // ignore passively
            }
        }

        public System.Collections.Generic.List<ElleVo.NavViewCore.Tides.ITideSource> TideSources { get; set; }

        public ElleVo.NavViewCore.Tides.ITideSource SelectedTideSource { get; set; }

        public string PublishInterval { get; set; }

        public override void SaveChanges()
        {
        }

        public override bool HasChanges()
        {
            return false;
        }

        public override void RevertChanges()
        {
        }
    }
}
