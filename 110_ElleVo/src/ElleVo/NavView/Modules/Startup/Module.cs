/*
 * Startup module exported to MEF with a ModuleMetadata value of 2000. PreInitialize sets the main
 * window icon from this assembly's Globe.ico resource through the imported resource manager.
 * Initialize adds a Reports button to the Home tab's Reports group when the shell has a ribbon,
 * then runs the base initialization. The button runs ShowReports as a Caliburn coroutine, enabled
 * by CanShowReports.
 */
namespace ElleVo.NavView.Modules.Startup
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Reflection;

    using Caliburn.Micro;

    //using ElleVo.AppCore.Modules.Startup;
    using ElleVo.NavView;
    using ElleVo.NavView.Modules.Shell.ViewModels;
    using ElleVo.Framework;
    using ElleVo.Framework.Services;
    using ElleVo.Modules.Ribbon.Models;
    using ElleVo.NavView.Properties;
    using ElleVo.Framework.LocalizedResources;
    using ElleVo.Framework.Results;
    using System.Windows.Media.Imaging;
    using System;

    using ExtensionMethods = Caliburn.Micro.ExtensionMethods;

    [Export(typeof (IModule))]
    [ModuleMetadata(2000)]
    public class Module : ModuleBase
    {
        /// <summary>
        /// Set by MEF after construction, so it is still null inside the constructor.
        /// </summary>
        [Import] private IResourceManager resourceManager;

        public override void PreInitialize()
        {
            // Main Window Icon
            this.MainWindow.Icon = resourceManager.GetBitmap(@"Resources/Globe.ico", ExtensionMethods.GetAssemblyName(Assembly.GetExecutingAssembly()));
        }

        public override void Initialize()
        {
            if (this.Shell.Ribbon != null)
            {
                GroupData privateSetupGroupData = this.Ribbon.FindOrCreateGroup(Strings.Home, @"Reports");

                // This one image instance serves as both the button's small icon and its tooltip
                // image.
                BitmapImage reportsImageSmall = new BitmapImage(new Uri(@"pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/Grid.png"));
                privateSetupGroupData.ControlDataCollection.Add(new ButtonData
                {
                    Label = @"Reports",
                    Command = new DelegateResultCommand(this.ShowReports, this.CanShowReports),
                    SmallImageSource = reportsImageSmall,
                    LargeImageSource = new BitmapImage(new Uri(@"pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img48_48/Grid.png")),
                    ToolTipTitle = @"Reports",
                    ToolTipDescription = @"Create System report",
                    ToolTipImageSource = reportsImageSmall,
                    KeyTip = @"R",
                    Id = @"systemReportsBtn"
                });
            }

            base.Initialize();
        }
        
        /// <summary>
        /// Yields a single result that opens a new ClearComViewModel as a tool, passing 1 as the
        /// second argument.
        /// </summary>
        private IEnumerable<IResult> AddClearComView()
        {
            yield return Show.Tool<ClearComViewModel>(new ClearComViewModel(), 1);
        }
        
        private IEnumerable<IResult> ShowReports()
        {
            // The dialog gets no taskbar entry, cannot be resized, and sizes itself to its content
            // in both directions.
            yield return Show.WindowDialog<NavViewCore.Reports.ViewModels.ReportsViewModel>(new NavViewCore.Reports.ViewModels.ReportsViewModel(), null, new Dictionary<string, object> { { @"ShowInTaskbar", false }, { @"ResizeMode", System.Windows.ResizeMode.NoResize }, { @"SizeToContent", System.Windows.SizeToContent.WidthAndHeight } });
        }

        /// <summary>
        /// Always true, so the Reports button is always enabled.
        /// </summary>
        private bool CanShowReports()
        {
            return true;
        }
    }
}
