/*
 * Plugs the survey line feature into the host as a MEF module. On load it loads the survey line
 * service and builds the map and guidance view models from it, and it disposes them once unloaded.
 * Initialization adds a ribbon button that opens the configuration dialog and an entry under the
 * explorer's Data node. Without an imported service, none of this happens.
 */
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Modules.Explorer.Models;
using ElleVo.ResourceLibrary.Fonts;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.SurveyLines.LocalizedResources;
using ElleVo.SurveyLines.ViewModels;

namespace ElleVo.SurveyLines
{
    [Export(typeof(ElleVo.Framework.IModule))]
    [ModuleMetadata(150)]
    public class SurveyLinesModule : ModuleBase
    {

        [Import]
        private ISurveyLineService surveyLineService = null;

        SurveyLinesMapCollectionViewModel mapCollectionViewModel;
        SurveyLinesGuidanceViewModel guidanceViewModel;

        private SurveyLinesModule() { }

        /// <summary>
        /// Lines are loaded before the two view models are built from the service.
        /// </summary>
        public override void Load()
        {
            if (surveyLineService != null)
            {
                surveyLineService.Load();
                mapCollectionViewModel = new SurveyLinesMapCollectionViewModel(surveyLineService);
                guidanceViewModel = new SurveyLinesGuidanceViewModel(surveyLineService);
            }
        }

        public override void OnLoaded()
        {
        }

        public override void Unload()
        {
        }

        /// <summary>
        /// Only the view models are disposed here; the service itself is not unloaded.
        /// </summary>
        public override void OnUnloaded()
        {

            if (mapCollectionViewModel != null) mapCollectionViewModel.Dispose();
            if (guidanceViewModel != null) guidanceViewModel.Dispose();
        }

        public override void Initialize()
        {
            // Returning early keeps any UI entry from referring to a missing service.
            if (surveyLineService == null)
                return;

            if (Ribbon != null)
            {
                // Reuses the Home/Files group if it already exists.
                var group = Ribbon.FindOrCreateGroup(ElleVo.Framework.LocalizedResources.Strings.Home, ElleVo.Framework.LocalizedResources.Strings.FilesGroup);
                var bitmap = new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/SurveyLine.png"));
                group.ControlDataCollection.Add(new ButtonData
                {
                    Label = "Survey Lines",
                    Command = new DelegateResultCommand(() => ConfigureSurveyLines(), () => CanConfigureSurveyLines()),
                    SmallImageSource = bitmap,
                    ToolTipTitle = "Survey Lines Configuration",
                    ToolTipDescription = "Configure working survey lines.",
                    ToolTipImageSource = bitmap,
                    KeyTip = "S",
                    Id = "configSurveyLinesBtn",
                });
            }

            if (Explorer != null)
            {
                // First throws InvalidOperationException if no explorer root is named Data.
                var root = Explorer.First(x => x.DisplayName == ElleVo.Framework.LocalizedResources.Strings.Data);

                // The factory creates a new view model with OK and Cancel buttons each time the
                // item is opened.
                root.Add(new ExplorerItem("Survey Lines", () => new SurveyLinesViewModel(surveyLineService)
                {
                    DialogButtons = DialogButtons.OkCancel,
                     }, null) { SymbolContent = IconTextBlock.GetIconTextBlock(IconSymbol.Key) });
            }
        }

        /// <summary>
        /// Yields one Caliburn.Micro result that shows the dialog owned by the main window. The
        /// dialog is sized to its content's width, and its height is 80% of the main window's
        /// height, falling back to 800, so a 1000-high window gives 800.
        /// </summary>
        private IEnumerable<global::Caliburn.Micro.IResult> ConfigureSurveyLines()
        {

            var width = global::System.Windows.Application.Current?.MainWindow?.ActualWidth ?? 400;
            var height = global::System.Windows.Application.Current?.MainWindow?.ActualHeight ?? 800;

            yield return Show.Screen<SurveyLinesViewModel>(new SurveyLinesViewModel(surveyLineService),
               settings: new Dictionary<string, object>
               {
                    { "ShowInTaskbar", false },
                    { "Owner", global::System.Windows.Application.Current.MainWindow },
                    { "SizeToContent", global::System.Windows.SizeToContent.Width },
                    { "Height", height * 0.8 }
               }
           );

        }

        /// <summary>
        /// Always true, so the ribbon button is always enabled.
        /// </summary>
        private bool CanConfigureSurveyLines()
        {
            return true;
        }

    }

}
