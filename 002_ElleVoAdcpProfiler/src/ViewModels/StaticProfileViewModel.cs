/*
 * Adds static-profile settings editing to the shared ADCP profile view model.
 */
namespace ElleVo.AdcpProfiler.ViewModels
{
    using System.Collections.Generic;
    using System.Windows;
    using ElleVo.AdcpProfiler.Models;
    using ElleVo.Framework;

    internal class StaticProfileViewModel : AdcpProfileViewModel
    {
        /// <summary>
        /// The base profile cast to StaticProfile, or null if it is another kind of profile.
        /// </summary>
        private StaticProfile staticProfile
        {
            get
            {
                return this.profile as StaticProfile;
            }
        }

        public StaticProfileViewModel(StaticProfile staticProfile)
            : base(staticProfile)
        {
            this.DisplayName = "Edit Static Profile";
        }

        public override string Type
        {
            get { return "Static"; }
        }

        protected override void EditSettings()
        {
            var viewModel = new StaticProfileSettingsViewModel(this.staticProfile, DialogButtons.OkApplyCancel);

            // Opens a settings dialog sized to its content. Only a true result saves the edits,
            // raises NotifyConfigChanged on the profile and refreshes this view. A false or null
            // result skips all three steps.
            bool? result = DialogHelper.ShowDialog(
                viewModel,
                null,
                new Dictionary<string, object> { { "SizeToContent", SizeToContent.WidthAndHeight } });
            if (result == true)
            {
                viewModel.SaveChanges();
                this.staticProfile.NotifyConfigChanged();
                this.Refresh();
            }
        }

        public override bool CanEditSettings()
        {
            return true;
        }
    }
}
