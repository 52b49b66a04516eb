/*
 * Dialog model that edits a private copy of the ProViewer4 settings. The copy is taken on
 * initialize and on revert, and changes are detected by value comparison with the live config.
 * Saving hands a fresh copy to UpdateConfig and shows any exception's message in a message box.
 */
using System;
using ElleVo.IO.TeledyneProViewer.ProViewerX;
using ElleVo.Framework;

namespace ElleVo.IO.TeledyneProViewer.ViewModels
{
   internal class ConfigureProViewer4ViewModel : SaveableScreen
   {
      private readonly ProViewer4 proViewer4;

      public ConfigureProViewer4ViewModel(ProViewer4 proViewer4, DialogButtons buttons = DialogButtons.Ok | DialogButtons.Cancel) :
         base(buttons)
      {
         DisplayName = "Configure ProViewer4";
         this.proViewer4 = proViewer4;
      }

      public ProViewer4Config Config { get; private set; }

      protected override void OnInitialize()
      {
         UpdateFromModel();
         base.OnInitialize();
      }

      public void UpdateFromModel()
      {
         Config = new ProViewer4Config(proViewer4.Config);
         Refresh();
      }

      public override bool HasChanges()
      {
         return !Config.Equals(proViewer4.Config);
      }

      public override void SaveChanges()
      {
         try
         {
            // Passing a copy keeps further edits in the dialog from reaching the live config.
            proViewer4.UpdateConfig(new ProViewer4Config(Config));
         }
         catch (Exception e)
         {
            MessageBox.Show(e.Message);
         }
      }

      public override void RevertChanges()
      {
         UpdateFromModel();
      }
   }
}
