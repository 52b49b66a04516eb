/*
 * Keeps a guidance object named "AIS Targets" whose children mirror the targets of an AIS service.
 * The constructor hooks the service's add and remove events, builds one AisGuidanceTarget per
 * existing item, and registers itself with the guidance object service resolved through IoC. An
 * added target is skipped when a child with the same Id already exists. A removed target has its
 * child detached and disposed. Disposing sets the provider to null, which runs the setter's
 * unsubscribe path.
 */
using Caliburn.Micro;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;
using System.Linq;

namespace ElleVo.Ais.Models
{
    internal class AisGuidanceTargets : GuidanceObject
    {
        private IAisService targetsProvider;

        /// <summary>
        /// The events are hooked before the existing items are copied.
        /// </summary>
        public AisGuidanceTargets(IAisService targetProvider)
            : base("AIS Targets")
        {
            TargetsProvider = targetProvider;
            foreach (var item in targetProvider.Items)
            {
                AddTarget(item);
            }

            var guidanceService = IoC.Get<IGuidanceObjectService>();
            guidanceService.AddItem(this);
         }
 
         private IAisService TargetsProvider
         {
             get { return targetsProvider; }
             set
             {
                 if (ReferenceEquals(targetsProvider, value))
                 {
                     return;
                 }
 
                 if (targetsProvider != null)
                 {
                     targetsProvider.TargetAdded -= OnAdded;
                     targetsProvider.TargetRemoved -= OnRemoved;
                 }
 
                 targetsProvider = value;
 
                 if (targetsProvider != null)
                 {
                     targetsProvider.TargetAdded += OnAdded;
                     targetsProvider.TargetRemoved += OnRemoved;
                 }
             }
         }
 
        private void OnAdded(object sender, AisTargetEventArgs e)
        {
            // The Id check keeps a target from getting a second child when it is announced again.
            var existing = Children.FirstOrDefault(i => i.Id == e.AisTarget.Id);

            if (existing == null)
            {
                AddTarget(e.AisTarget);
            }
        }

        private void OnRemoved(object sender, AisTargetEventArgs e)
        {
            RemoveTarget(e.AisTarget);
        }

        private void AddTarget(IAisTarget item)
        {
            var target = new AisGuidanceTarget(item);
            AddChild(target);
        }

        private void RemoveTarget(IAisTarget item)
        {
            if (item == null)
            {
                return;
            }
            // The lookup only considers AisGuidanceTarget children. A null item or an Id with no
            // match leaves the children unchanged.
            var target = Children.OfType<AisGuidanceTarget>().FirstOrDefault(s => s.Id == item.Id);
            if (target != null)
            {
                // The child is detached before being disposed.
                RemoveChild(target);
                target.Dispose();
            }
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            TargetsProvider = null;
        }
    }
}
