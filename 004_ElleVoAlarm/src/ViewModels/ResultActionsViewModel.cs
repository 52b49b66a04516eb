/*
 * Dialog screen that edits whether an alarm's results are logged and whether a message box is
 * shown. It keeps its own copies of the two flags, filled from the model at construction.
 * HasChanges compares them with the model, SaveChanges writes back the ones that differ, and
 * RevertChanges reloads them.
 */
using System.ComponentModel;

using ElleVo.Framework;

namespace ElleVo.Alarm.ViewModels
{
   internal class ResultActionsViewModel : SaveableScreen
   {
      private readonly Models.IResultActions resultActions;
      private bool logAlarm;
      private bool displayMessageBox;

      public ResultActionsViewModel(Models.IResultActions resultActions)
         :base(DialogButtons.Ok | DialogButtons.Cancel)
      {
         DisplayName = "Result Actions";
         this.resultActions = resultActions;
         // Fills the fields from the model. RevertChanges is sealed, so this call from the
         // constructor cannot reach a subclass override.
         RevertChanges();
      }
      
      #region Public Properties
      [Category("Alarm Actions")]
      [DisplayName("Log")]
      public bool LogAlarm
      {
         get { return logAlarm;}
         // The setter raises a change notification even when the value is unchanged.
         set
         {
            logAlarm = value; 
            NotifyOfPropertyChange(nameof(LogAlarm));
         }
      }

      [Category("Alarm Actions")]
      [DisplayName("Display Message Box")]
      public bool DisplayMessageBox
      {
         get { return displayMessageBox;}
         set
         {
            displayMessageBox = value; 
            NotifyOfPropertyChange(nameof(DisplayMessageBox));
         }
      }
      #endregion

      #region Public Methods
      
      public override bool HasChanges()
      {
         if (resultActions.DisplayMessageBox != DisplayMessageBox)
            return true;

         if (resultActions.LogAlarm != LogAlarm)
            return true;

         return false;
      }
      
      public override void SaveChanges()
      {
         // Only differing values are written, so the model's setters are not called when nothing
         // changed.
         if (resultActions.DisplayMessageBox != DisplayMessageBox)
            resultActions.DisplayMessageBox = DisplayMessageBox;

         if (resultActions.LogAlarm != LogAlarm)
            resultActions.LogAlarm = LogAlarm;
      }

      public sealed override void RevertChanges()
      {
         if (resultActions.DisplayMessageBox != DisplayMessageBox)
            DisplayMessageBox = resultActions.DisplayMessageBox;

         if (resultActions.LogAlarm != LogAlarm)
            LogAlarm = resultActions.LogAlarm;
      }
      #endregion
   }
}
