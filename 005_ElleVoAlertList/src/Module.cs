/*
 * Adds the alert list to the host shell through MEF. It receives the alert service, loads the
 * saved alert settings when the module loads, and adds a ribbon button that opens the alert list
 * tool. It also builds AlertListViewModel instances when the layout asks for that type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Media;
using Caliburn.Micro;
using ElleVo.AlertList.ViewModels;
using ElleVo.AppCore.Alerts.Models;
using ElleVo.Common;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.ResourceLibrary.fa;
using LocalizedResources = ElleVo.Framework.LocalizedResources.Strings;

namespace ElleVo.AlertList
{
    [Export(typeof(IModule))]
    [ModuleMetadata(1000)]
    internal class Module : ModuleBase, ILayoutItemFactory
    {
        private readonly IAlertService appService;
        private AlertServiceViewController alertServiceViewController;


        [ImportingConstructor]
        public Module(IAlertService appService, AlertServiceViewController viewController)
        {
            this.appService = appService;
            this.alertServiceViewController = viewController;
        }


        public override void OnLoaded()
        {
            // LoadConfig is internal to the concrete AlertService, so settings load only when the
            // injected service is that class.
            if (appService is AlertService Kalservice)
                Kalservice.LoadConfig();
            base.OnLoaded();
        }

        public override void Unload()
        {
            base.Unload();
        }



        public override void Initialize()
        {
            var actionList = Menu;
            var ribbon = Ribbon;
            if (ribbon != null)
            {
                var setupGroup = ribbon.FindOrCreateGroup(LocalizedResources.Setup, LocalizedResources.ConfigureGroup, 0);
                var bitmap = ImageAwesome.CreateImageSource(FontAwesomeIcon.AlarmClock, Brushes.Black, 16);
                var collection1 = ribbon.FindOrCreateGroup(LocalizedResources.View, LocalizedResources.WindowsGroup).ControlDataCollection;
                // The button's command pairs View with a lambda that reads
                // Common.Security.IsSupervisor.
                collection1.Add(new ButtonData()
                {
                    Label = "Alerts",
                    Command = new DelegateResultCommand(View, ()=>Common.Security.IsSupervisor),
                    SmallImageSource = bitmap,
                    ToolTipTitle = "View Alert list",
                    ToolTipDescription = "View Alert List",
                    ToolTipImageSource = bitmap,
                    KeyTip = "A"
                });
            }

            var explorer = Explorer;
        }

        /// <summary>
        /// Layout factory hook: only AlertListViewModel is built, contentId is ignored, and any
        /// other type returns null.
        /// </summary>
        public ILayoutItem CreateLayoutItem(Type type, string contentId)
        {
            if (type == typeof(AlertListViewModel))
            {
                return new AlertListViewModel(appService);
            }

            return null;
        }

        /// <summary>
        /// Reuses an alert list already among the active item's tools, so the button does not open
        /// a second copy; otherwise it creates one.
        /// </summary>
        private AlertListViewModel CreateViewModel()
        {
            var ret = Shell.ActiveItem.Tools.OfType<AlertListViewModel>().FirstOrDefault();
            return ret ?? new AlertListViewModel(appService);
        }
        /// <summary>
        /// Coroutine that yields one result, which shows the view model as a tool.
        /// </summary>
        private IEnumerable<IResult> View()
        {
            yield return Show.Tool<AlertListViewModel>(CreateViewModel());
        }


    }

}
