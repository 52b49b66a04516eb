/*
 * Keeps an observable list of JumperViewModel items in step with a jumper provider and shows it as
 * a tool pane placed on the right. The constructor fills the list from the jumpers the provider
 * holds now, then subscribes to its add and remove events. Each event adds or removes one entry,
 * matched by jumper Id. The handlers stay attached until the pane is deactivated with close set.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.SubseaStructures.Events;
using ElleVo.SubseaStructures.Models;
using ElleVo.SubseaStructures.LocalizedResources;

namespace ElleVo.SubseaStructures.ViewModels
{
    [Export(typeof(JumpersViewModel))]
    public class JumpersViewModel : Tool
    {
        [ImportingConstructor]
        public JumpersViewModel(IJumpersProvider jumpersProvider)
        {
            if (jumpersProvider == null)
                throw new ArgumentNullException();

            DisplayName = Strings.Jumpers;

            JumperVMs = new AddRangeObservableCollection<JumperViewModel>();
            JumpersProvider = jumpersProvider;
            // The list is filled before subscribing, so a jumper present at construction is added
            // from this loop, not from an event.
            foreach (Jumper i in JumpersProvider.Jumpers)
                JumperVMs.Add(new JumperViewModel(i));

            JumpersProvider.JumperAdded += OnJumperAdded;
            JumpersProvider.JumperRemoved += OnJumperRemoved;
        }

        private IJumpersProvider JumpersProvider { get; }

        public override PaneLocation PreferredLocation { get { return PaneLocation.Right; } }

        public AddRangeObservableCollection<JumperViewModel> JumperVMs { get; protected set; }

        private void OnJumperAdded(object sender, JumperEventArgs e)
        {
            // Retrieve current jumper, just passed in event might have been
            // added to collection but has already updated.
            Jumper jumper = JumpersProvider.Jumpers.FirstOrDefault(i => i.Id == e.Jumper.Id);
            // When the provider no longer holds a jumper with the event's Id, the event is ignored
            // and no entry is added.
            if (jumper != null)
                JumperVMs.Add(new JumperViewModel(e.Jumper));
        }

        private void OnJumperRemoved(object sender, JumperEventArgs e)
        {
            // SingleOrDefault throws if two entries share the Id; with none it returns null and
            // nothing is removed.
            JumperViewModel jumperViewModel = JumperVMs.SingleOrDefault(i => i.Jumper.Id == e.Jumper.Id);
            if (jumperViewModel != null)
                JumperVMs.Remove(jumperViewModel);
        }

        protected override void OnDeactivate(bool close)
        {
            // A deactivation without close keeps the handlers attached, so the list stays current
            // while the pane is hidden.
            if (close)
            {
                JumpersProvider.JumperAdded -= OnJumperAdded;
                JumpersProvider.JumperRemoved -= OnJumperRemoved;
            }

            base.OnDeactivate(close);
        }
    }
}
