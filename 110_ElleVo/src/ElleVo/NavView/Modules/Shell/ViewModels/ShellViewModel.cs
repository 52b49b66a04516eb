/*
 * Main shell view model exported to MEF as IShell, naming the company and application and wrapping
 * the ribbon in a XamRibbonViewModel. The static constructor maps this namespace to ShellView's
 * namespace so Caliburn's ViewLocator resolves views with the View suffix.
 */
namespace ElleVo.NavView.Modules.Shell.ViewModels
{
    using System.ComponentModel.Composition;
    using Caliburn.Micro;
    using ElleVo.Framework.Services;
    using ElleVo.Framework.Modules.Ribbon.ViewModels;
    using System.Windows.Markup;
    using ElleVo.AppCore.Modules.Shell.ViewModels;
    using ElleVo.AppCore.Modules.Shell.Views;

    [Export(typeof(IShell))]
    public class ShellViewModel : RibbonShellViewModel, IPartImportsSatisfiedNotification
	{
		private XamRibbonViewModel xamRibbonViewModel;

        static ShellViewModel()
        {
            ViewLocator.AddNamespaceMapping(typeof(ShellViewModel).Namespace, typeof(ShellView).Namespace, @"View");
        }

        public ShellViewModel()
		{
			this.CompanyName = @"Example Vendor";
            this.ApplicationName = @"NavView";
        }
        
		public XamRibbonViewModel RibbonViewModel
		{
			get { return xamRibbonViewModel; }
		}
        
        /// <summary>
        /// Runs once MEF has filled the imports, so Ribbon is available here; the wrapper then
        /// activates and deactivates together with this shell.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.xamRibbonViewModel = new XamRibbonViewModel(this.Ribbon);

            this.xamRibbonViewModel.ActivateWith(this);
            this.xamRibbonViewModel.DeactivateWith(this);
        }


        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            // Any exception while restoring ribbon state is caught and ignored, so the view still
            // finishes loading.
            try
            {
                this.xamRibbonViewModel.LoadState();
            }
            catch
            {
            }
        }
    }
}
