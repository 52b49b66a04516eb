/*
 * Holds an alarm's result settings (level, message, sound choice) in an AlarmResultsConfig and
 * plays the chosen sound. XML serialization is passed straight through to the config. A system
 * sound plays once per PlaySound call. A custom file is opened in one MediaPlayer on the WPF
 * dispatcher and restarted each time it ends, so it loops until StopCustomSound runs, either
 * directly or through UpdateConfig. The _player field serves both as the "already playing" guard
 * and as the handle that stopping clears.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;

namespace ElleVo.Alarm.Models
{
   internal class AlarmResults : IAlarmResults, IXSerializable
   {
      /// <summary>
      /// Non-null only while a custom sound is looping; it is set and cleared only inside
      /// dispatcher callbacks.
      /// </summary>
      private MediaPlayer _player;

      public AlarmResults()
      {
         Config = new AlarmResultsConfig();
      }

      public AlarmResults(AlarmResultsConfig config)
      {
         Config = config;
      }

      /// <summary>
      /// Chains to the default constructor so a null element leaves a default config in place
      /// rather than a null one.
      /// </summary>
      public AlarmResults(XElement element)
         : this()
      {
         FromXElement(element);
      }

      #region IXSerializable
      public XElement ToXElement(XName name)
      {
         return Config.ToXElement(name);
      }

      public void FromXElement(XElement element)
      {
         if (element == null)
            return;

         Config.FromXElement(element);
      }
      #endregion

      #region IAlarmResults Interface
      public AlarmResultsConfig Config { get; private set; }
      public AlarmLevel AlarmLevel => Config.AlarmLevel;
      public string Message => Config.Message;
      #endregion

      #region Public Methods

      /// <summary>
      /// A null argument is ignored. Any looping custom sound is stopped before the new settings
      /// are stored through new AlarmResultsConfig(config), not as the caller's instance.
      /// </summary>
      public void UpdateConfig(AlarmResultsConfig config)
      {
         if (config == null)
            return;

         ApplyConfig(config);
         Config = new AlarmResultsConfig(config);
      }
      
      private void ApplyConfig(AlarmResultsConfig c)
      {
         StopCustomSound();
      }

      public void PlaySound()
      {
         try
         {
            // None returns at once, Custom loops the file, and every other value goes to
            // PlaySystemSound. Exceptions are only traced, so a missing or unreadable file never
            // reaches the caller.
            switch (Config.SoundOption)
            {
               case AlarmSounds.None:
                  return;
               case AlarmSounds.Custom:
                  PlayCustomSound();
                  break;
               default:
                  PlaySystemSound(Config.SoundOption);
                  break;
            }
         }
         catch (Exception e)
         {
            Trace.WriteLine("Failed to Play Alarm Sound: "+e.Message);
         }
      }

      public bool CanPlaySound()
      {
         switch (Config.SoundOption)
         {
            case AlarmSounds.None:
               return false;
            case AlarmSounds.Custom:
               // Custom counts as playable only when the file name is non-blank and that file
               // exists; every named system sound is always playable.
               return !string.IsNullOrWhiteSpace(Config.CustomSoundSourceFileName) &&
                      File.Exists(Config.CustomSoundSourceFileName);
            default:
               return true;
         }
      }

      private void PlayCustomSound()
      {
         // Checked here and again inside the callback, because two calls can both queue work
         // before the first callback sets _player.
         if (_player != null)
            return;
         if (!CanPlaySound())
            return;

         Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
         {
           
            if (_player != null)
               return;

            // GetFullPath resolves a relative file name against the current directory, giving the
            // absolute path the Uri needs.
            Uri wb = new Uri(Path.GetFullPath(Config.CustomSoundSourceFileName));

            _player = new MediaPlayer();
            _player.Open( wb );
            _player.Play();
            _player.MediaEnded += OnMediaEnded;
         });
      }

      /// <summary>
      /// Rewinds and replays whichever MediaPlayer raised the event, which is what makes a custom
      /// sound loop.
      /// </summary>
      private static void OnMediaEnded(object sender, EventArgs e)
      {
         if (!(sender is MediaPlayer p))
            return;
         
         p.Position = TimeSpan.Zero; 
         p.Play();
      }

      public void StopCustomSound()
      {
         if (_player == null)
            return;

         // Stop and clear run on the dispatcher, in order with the start callback; the
         // null-conditional covers a player already cleared by an earlier queued stop.
         Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
         {
            _player?.Stop();
            _player = null;
         });
      }

      private static void PlaySystemSound(AlarmSounds sound)
      {
         // Values with no case here, such as None or Custom, play nothing.
         switch (sound)
         {
            case AlarmSounds.Asterisk:
               System.Media.SystemSounds.Asterisk.Play();
               break;
            case AlarmSounds.Beep:
               System.Media.SystemSounds.Beep.Play();
               break;
            case AlarmSounds.Exclamation:
               System.Media.SystemSounds.Exclamation.Play();
               break;
            case AlarmSounds.Hand:
               System.Media.SystemSounds.Hand.Play();
               break;
            case AlarmSounds.Question:
               System.Media.SystemSounds.Question.Play();
               break;
         }
      }
      #endregion
   }
}
