/*
 * Puts a status button for one continuous profile into the ADCP group of the ribbon's View tab,
 * and opens that profile's status tool when the button is clicked. LoadWorkspace and
 * UnloadWorkspace add and remove the button together with the profile's ConfigChanged
 * subscription. Both do nothing until Ribbon is set. CreateLayoutItem rebuilds the status view
 * model when a saved layout names this profile's content id, and RemoveView closes one that is
 * open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using ElleVo.AdcpProfiler.ViewModels;
using ElleVo.Framework;
using ElleVo.Framework.LocalizedResources;
using ElleVo.Framework.Results;
using ElleVo.Framework.Services;
using ElleVo.Modules.Ribbon;
using ElleVo.Modules.Ribbon.Models;

namespace ElleVo.AdcpProfiler.Models
{
    internal class ContinuousProfileUiManager
    {
        /// <summary>
        /// Kept so UnloadWorkspace removes this same instance and OnConfigChanged can relabel it;
        /// null before the first load.
        /// </summary>
        private ButtonData viewStatusButton;

        public ContinuousProfileUiManager(ContinuousProfile profile)
        {
            this.ContinuousProfile = profile;
        }

        public IRibbon Ribbon { get; set; }

        public ContinuousProfile ContinuousProfile { get; }

        public void LoadWorkspace()
        {
            if (Ribbon == null)
                return;

            // Clearing first keeps repeated loads from adding a second button or a second event
            // handler.
            UnloadWorkspace();

            var viewTab = this.Ribbon.FindOrCreateGroup(Strings.View, "ADCP", 0);
            viewStatusButton = new ButtonData
            {
                Label = this.ContinuousProfile.Name + " Status",
                Command = new DelegateResultCommand(ViewStatus, CanViewStatus),
            };

            this.ContinuousProfile.ConfigChanged += OnConfigChanged;


            viewTab.ControlDataCollection.Add(viewStatusButton);
        }

        private bool CanViewStatus()
        {
            return true;
        }

        public void UnloadWorkspace()
        {
            if (Ribbon == null)
                return;

            // With no button there is nothing loaded, so the unsubscribe and the removal are
            // skipped.
            if (viewStatusButton == null)
                return;

            this.ContinuousProfile.ConfigChanged -= OnConfigChanged;

            var viewTab = this.Ribbon.FindOrCreateGroup(Strings.View, "ADCP", 0);
            viewTab.ControlDataCollection.Remove(viewStatusButton);
            // Also closes any status tool already open for this profile.
            RemoveView();
        }

        private IEnumerable<IResult> ViewStatus()
        {
            var status = new ContinuousProfileStatusViewModel(this.ContinuousProfile);

            yield return Show.Tool(status);
        }

        

        public ILayoutItem CreateLayoutItem(Type type, string contentId)
        {
            if (type == typeof(ContinuousProfileStatusViewModel))
            {
                var id = ContinuousProfileStatusViewModel.GetContentId(this.ContinuousProfile);
                // new Guid throws if contentId is not a GUID string; a matching type with another
                // profile's id falls through to null.
                if (id == new Guid(contentId))
                    return new ContinuousProfileStatusViewModel(this.ContinuousProfile);
            }
            return null;
        }

        public void RemoveView()
        {
            var shell = IoC.Get<IShell>();
            if (shell == null)
                return;

            if (shell.ActiveItem == null)
                return;

            // Matching on both type and profile leaves tools for other profiles open; only the
            // first match is closed.
            var existing = shell.ActiveItem.Tools.FirstOrDefault(i => i.GetType() == typeof(ContinuousProfileStatusViewModel) && (i as ContinuousProfileStatusViewModel).Profile == this.ContinuousProfile);
            if (existing != null)
            {
                existing.TryClose();
            }
        }

        void OnConfigChanged(object sender, EventArgs e)
        {
            viewStatusButton.Label = this.ContinuousProfile.Name;
        }
    }
}
