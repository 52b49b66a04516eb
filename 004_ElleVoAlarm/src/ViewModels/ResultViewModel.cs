/*
 * Dialog screen that edits an alarm result's message, level and sound. Edits go to a working
 * AlarmResultsConfig built from the model's config, so Cancel can drop them. SaveChanges hands
 * that config to AlarmResults.UpdateConfig, which first stops any looping custom sound. Choosing
 * the Custom sound opens a file picker at once, and the play and select-file commands are created
 * on first use. AlarmLevelItemsSource limits the property grid's level choices to warning and
 * error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using ElleVo.Common.Commands;
using ElleVo.Common.Interfaces;
using ElleVo.Framework;

using Microsoft.Win32;

using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace ElleVo.Alarm.ViewModels
{
   internal class ResultViewModel : SaveableScreen
   {
      private readonly Models.AlarmResults _results;
      /// <summary>
      /// The working copy that every property reads and writes; it is replaced on each revert.
      /// </summary>
      private Models.AlarmResultsConfig _config;
      private RelayCommand playSoundCommand;
      private AsyncDelegateCommand selectFileCommand;

      public ResultViewModel(Models.AlarmResults results)
         : base(DialogButtons.Ok | DialogButtons.Cancel)
      {
         _results = results;
         // Builds _config, which must happen before any property getter runs, since they all read
         // it.
         RevertChanges();
      }

      #region Public Properties

      [Category("Alarm Result")]
      [DisplayName("Message")]
      public string Message
      {
         get { return _config.Message; }
         set
         {
            if (_config.Message == value)
               return;

            _config.Message = value;
            NotifyOfPropertyChange(nameof(Message));
         }
      }

      [Category("Alarm Result")]
      [DisplayName("Alarm Level")]
      [ItemsSource(typeof(AlarmLevelItemsSource))]
      public AlarmLevel AlarmLevel
      {
         get { return _config.AlarmLevel; }
         set
         {
            if (_config.AlarmLevel == value)
               return;

            _config.AlarmLevel = value;
            NotifyOfPropertyChange(nameof(AlarmLevel));
         }
      }

      /// <summary>
      /// Lists every enum value, None and Custom included.
      /// </summary>
      public IEnumerable<Models.AlarmSounds> AvailableSounds => Enum.GetValues(typeof(Models.AlarmSounds)).Cast<Models.AlarmSounds>();

      /// <summary>
      /// Reads, for example, "Option: Custom, Custom File: alarm.mp3".
      /// </summary>
      public string SoundToolTip => $"Option: {SoundOption}, Custom File: {CustomSoundSourceFileName}";

      [Category("Alarm Result")]
      [DisplayName("Alarm Sound")]
      public Models.AlarmSounds SoundOption
      {
         get { return _config.SoundOption; }
         set
         {
            // Unlike the other setters there is no equality check, so choosing Custom again
            // reopens the dialog.
            _config.SoundOption = value;
            NotifyOfPropertyChange(nameof(SoundOption));

            // Picking Custom opens the file dialog straight away on the calling UI thread.
            if (_config.SoundOption == Models.AlarmSounds.Custom)
               SelectFileAsync().GetAwaiter().GetResult();
         }
      }

      /// <summary>
      /// Also gates SelectFileCommand through CanSelectFile.
      /// </summary>
      public bool CanEditCustomSound => SoundOption == Models.AlarmSounds.Custom;
      
      public string CustomSoundSourceFileName
      {
         get { return _config.CustomSoundSourceFileName; }
         set
         {
            _config.CustomSoundSourceFileName = value;
            NotifyOfPropertyChange(nameof(CustomSoundSourceFileName));
         }
      }

      public IEnumerable<Tuple<AlarmLevel, string>> AvailableAlarmLevels
      {
         get
         {
            yield return Tuple.Create(AlarmLevel.kWarning, "Warning");
            yield return Tuple.Create(AlarmLevel.kError, "Error");
         }
      }

      public ICommand PlaySoundCommand
      {
         get
         {
            // Plays through the model's stored config rather than _config, so an unsaved sound
            // choice is not heard until it is saved.
            if (playSoundCommand == null)
               playSoundCommand = new RelayCommand(
                  _ => _results.PlaySound(),
                  _ => _results.CanPlaySound());

            return playSoundCommand;
         }
      }

      public ICommand SelectFileCommand
      {
         get
         {
            if (selectFileCommand == null)
               selectFileCommand = new AsyncDelegateCommand(SelectFileAsync, CanSelectFile);

            return selectFileCommand;
         }
      }

      private async Task SelectFileAsync()
      {
         var dlg = new OpenFileDialog
         {
            Filter = "MP3 files (*.mp3)|*.mp3|All files (*.*)|*.*",
         };

         // ShowDialog returns false or null when the dialog is cancelled or closed;
         // GetValueOrDefault turns both into false, so the file name stays unchanged.
         if (dlg.ShowDialog().GetValueOrDefault())
         {
            CustomSoundSourceFileName = dlg.FileName;
         }
      }

      public bool CanSelectFile()
      {
         return CanEditCustomSound;
      }
      #endregion

      #region Public Methods

      public override bool HasChanges()
      {
         // There are changes whenever the model's config and the working copy differ by
         // AlarmResultsConfig.Equals.
         return !_results.Config.Equals(_config);
      }

      public override void SaveChanges()
      {
         _results.UpdateConfig(_config);
      }

      public sealed override void RevertChanges()
      {
         // A fresh copy keeps edits away from the model's config; Refresh then makes bound views
         // reread the replaced values.
         _config = new Models.AlarmResultsConfig(_results.Config);
         Refresh();
      }
      #endregion
   }

   /// <summary>
   /// Offers the same two levels as AvailableAlarmLevels for the property grid's Alarm Level
   /// dropdown.
   /// </summary>
   public class AlarmLevelItemsSource : IItemsSource
   {
      public ItemCollection GetValues()
      {
         return new ItemCollection
         {
            AlarmLevel.kWarning,
            AlarmLevel.kError
         };
      }
   }
}
