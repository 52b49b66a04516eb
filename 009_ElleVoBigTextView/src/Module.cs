/*
 * Runs as a plugin module that MEF picks up through its IModule export. During Initialize it adds
 * one View menu item and two ribbon buttons, skipping the menu or the ribbon when it is null. Each
 * entry opens a tool view model through a one-step result sequence. Load registers a single system
 * text item with the imported text item service, and OnUnloaded removes and disposes that same
 * item, so Load must run before OnUnloaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using ElleVo.BigTextView.Models;
using ElleVo.BigTextView.ViewModels;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Modules.Menu.Models;
using ElleVo.Modules.Ribbon;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.ResourceLibrary.Fonts;
using Strings = ElleVo.Framework.LocalizedResources.Strings;
using TextBlock = System.Windows.Controls.TextBlock;

namespace ElleVo.BigTextView
{
  [Export(typeof (IModule))]
  [ModuleMetadata(50)]
  public class Module : ModuleBase
  {
    public static SecurityLevel CredentialRequiredToModifyTextView;

    /// <summary>
    /// Filled in by MEF composition and used only in Load and OnUnloaded, so composition must
    /// finish before either of them runs.
    /// </summary>
    [Import]
    private ITextItemService textItemService;

    /// <summary>
    /// Kept in a field so that OnUnloaded removes the same instance that Load added.
    /// </summary>
    private SystemTextItem systemText;

    public override void Initialize()
    {
      // One glyph image, rendered from a TextBlock that shows "T", is shared by the menu item and
      // the small and tooltip images of both buttons.
      var image = new ImageFromFont(new TextBlock {Text = "T" }).GetImageSource();
      if (Menu != null)
      {
        // First throws InvalidOperationException when no top-level menu has a header equal to
        // Strings.ViewMenu, so that menu must already exist.
        Menu.First(x => (x.Header == Strings.ViewMenu))
          .Add(new MenuItem("Text", ViewTextDisplay).WithImageSource(image));
      }

      if (Ribbon != null)
      {
        // The group is looked up by the View and WindowsGroup strings and is created only when it
        // is not found.
        GroupData groupData = Ribbon.FindOrCreateGroup(Strings.View, Strings.WindowsGroup, 0);
        groupData.ControlDataCollection.Add(new ButtonData
                                            {
                                            Label = "Custom Text" ,
                                            Command = new DelegateResultCommand(ViewBigText),
                                            SmallImageSource = image,
                                            LargeImageSource =
                                              new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img48_48/PinBlue.png")),
                                            ToolTipTitle = "Add Custom Text Display",
                                            ToolTipDescription =
                                              "Add a custom text display to the current workspace.",
                                            ToolTipImageSource = image,
                                            KeyTip = "T"
                                            });
        // This button runs the same handler as the View menu item, so both open a
        // TextDisplayViewModel.
        groupData.ControlDataCollection.Add(new ButtonData
                                            {
                                              Label = "Tabular Text",
                                              Command = new DelegateResultCommand(ViewTextDisplay),
                                              SmallImageSource = image,
                                              LargeImageSource =
                                                new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img48_48/PinBlue.png")),
                                              ToolTipTitle = "Add Tabular Text Display",
                                              ToolTipDescription =
                                                "Add a tabular text display to the current workspace.",
                                              ToolTipImageSource = image,
                                              KeyTip = "T"
                                            });
      }
    }

    public override void Load()
    {
      systemText = new SystemTextItem();
      textItemService.Add(systemText);
    }

    public override void OnUnloaded()
    {
      textItemService.Remove(systemText);
      // The item is removed from the service before it is disposed, so the service never holds a
      // disposed item.
      systemText.Dispose();
    }

    /// <summary>
    /// Iterator handler: DelegateResultCommand enumerates it when the button is invoked, and its
    /// single result shows a new BigTextViewModel as a tool.
    /// </summary>
    private IEnumerable<IResult> ViewBigText()
    {
      yield return Show.Tool(new BigTextViewModel());
    }

    private IEnumerable<IResult> ViewTextDisplay()
    {
      yield return Show.Tool(new TextDisplayViewModel());
    }
  }
}
