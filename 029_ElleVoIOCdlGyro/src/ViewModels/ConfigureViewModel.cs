/*
 * Dialog model for latency, sentence type, the three sigma angles and the MiniTilt sub-settings.
 * The constructor copies values from the device's sentence strategy, and edits stay local.
 * OkCommand runs OnOk, which writes them back, rebuilds the transport when the type changed and
 * closes with true. Choosing MiniTilt creates a nested ConfigureMiniTiltViewModel, shown through
 * IsMiniTiltVisible, and choosing another type discards it.
 */
using System;
using Caliburn.Micro;
using ElleVo.Common.Helpers;
using ElleVo.IODevice;
using System.Windows;
using System.Collections.Generic;
using ElleVo.Common.Units;
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Common.Time;
using ElleVo.IO.CdlGyro.DataSentences;
using static ElleVo.IO.CdlGyro.DataSentences.CdlGyroDataSentence;
using ElleVo.IO.CdlGyro.Models;
using ElleVo.IO.CdlGyro.LocalizedResources;

namespace ElleVo.IO.CdlGyro.ViewModels
{
    public class ConfigureViewModel : Screen
    {
        private readonly CdlGyro cdlGyro;
        private TimeSpan latency;
        private CdlSentenceType sentenceType;
        private Angle sigmaHeading, sigmaPitch, sigmaRoll;
        private ConfigureMiniTiltViewModel configureMiniTiltVM;

        public ConfigureViewModel(CdlGyro cdlGyro)
        {
            DisplayName = Strings.ConfigureCdlGyro;
            ConfigureMiniTiltVM = null;
            // Written to the field directly so that the SentenceType assignment below always sees
            // a change and runs the MiniTilt setup, e.g. Unknown → MiniTilt.
            sentenceType = CdlSentenceType.Unknown;

            this.cdlGyro = cdlGyro;
            
            // Set before SentenceType, so an existing MiniTiltConfiguration on the strategy is
            // reused rather than copied. The nested model buffers edits, so that object changes
            // only on Save.
            CdlGyroConfiguration = cdlGyro.CdlGyroDataSentenceStrategy.CdlGyroConfiguration;
            SentenceType = cdlGyro.CdlGyroDataSentenceStrategy.SentenceType;
            SigmaHeading = cdlGyro.CdlGyroDataSentenceStrategy.SigmaHeading;
            SigmaPitch = cdlGyro.CdlGyroDataSentenceStrategy.SigmaPitch;
            SigmaRoll = cdlGyro.CdlGyroDataSentenceStrategy.SigmaRoll;
            // The latency passes through its string form, so the field holds whatever
            // ParseStringToTimeSpan reads back from that text.
            Latency = cdlGyro.CdlGyroDataSentenceStrategy.Latency.ToAgeSecondsString(3);
        }

        private CdlGyroConfiguration CdlGyroConfiguration { get; set; }

        public string Latency
        {
            get => this.latency.ToAgeSecondsString(3);
            set
            {
                // Unparseable text gives no value and is ignored, keeping the old latency. The
                // change test runs before clamping to the Device minimum and maximum.
                TimeSpan? newTimeSpan = value.ParseStringToTimeSpan();
                if(newTimeSpan.HasValue && newTimeSpan != latency)
                {
                    // Clamp the value within our range
                    this.latency = newTimeSpan.Value.Clamp(Device.MinimumLatency, Device.MaximumLatency);
                    NotifyOfPropertyChange(nameof(Latency));
                }
            }
        }

        public CdlSentenceType SentenceType
        {
            get => sentenceType;
            set
            {
                if (value != sentenceType)
                {
                    // Leaving MiniTilt closes the nested model and drops its configuration, so
                    // later MiniTilt settings start from the strategy again.
                    if (sentenceType == CdlSentenceType.MiniTilt)
                    {
                        if (CdlGyroConfiguration != null)
                        {
                            ConfigureMiniTiltVM.TryClose();
                            ConfigureMiniTiltVM = null;
                        }
                        CdlGyroConfiguration = null;
                    }

                    sentenceType = value;

                    if(sentenceType == CdlSentenceType.MiniTilt)
                    {
                        // Reached after leaving and returning to MiniTilt. The strategy's MiniTilt
                        // settings are copied, so its own object is untouched until OK; without
                        // any, defaults are used.
                        if (CdlGyroConfiguration == null && cdlGyro.CdlGyroDataSentenceStrategy.CdlGyroConfiguration is MiniTiltConfiguration)
                        {
                            CdlGyroConfiguration = new MiniTiltConfiguration(cdlGyro.CdlGyroDataSentenceStrategy.CdlGyroConfiguration as MiniTiltConfiguration);
                        }
                        else if(CdlGyroConfiguration == null)
                        {
                            CdlGyroConfiguration = new MiniTiltConfiguration();
                        }
                        
                        if(ConfigureMiniTiltVM == null)
                        {
                            ConfigureMiniTiltVM = new ConfigureMiniTiltViewModel(CdlGyroConfiguration as MiniTiltConfiguration);
                        }
                    }                    
                    NotifyOfPropertyChange(nameof(SentenceType));
                }
            }
        }

        /// <summary>
        /// Unknown and JBlock are not offered, so this dialog cannot select a type that makes
        /// GetRawFileFormat throw.
        /// </summary>
        public IEnumerable<CdlSentenceType> SentenceTypeOptions
        {
            get
            {
                yield return CdlSentenceType.CDL1;
                yield return CdlSentenceType.CDL2;
                yield return CdlSentenceType.MiniRLG1;
                yield return CdlSentenceType.MiniRLG2;
                yield return CdlSentenceType.MiniTilt;
                yield return CdlSentenceType.MiniPos3;
                yield return CdlSentenceType.SR1;
            }
        }

        public Angle SigmaHeading
        {
            get => sigmaHeading;
            set
            {                
                // Clamp the value within our range
                this.sigmaHeading = value.Normalize().Clamp(Angle.FromDegrees(0), Angle.FromDegrees(180));
                NotifyOfPropertyChange(nameof(SigmaHeading));
            }
        }

        public Angle SigmaPitch
        {
            get => sigmaPitch;
            set
            {
                // Clamp the value within our range
                this.sigmaPitch = value.Normalize().Clamp(Angle.FromDegrees(0), Angle.FromDegrees(180));
                NotifyOfPropertyChange(nameof(SigmaPitch));
            }
        }

        public Angle SigmaRoll
        {
            get => sigmaRoll;
            set
            {
                // Clamp the value within our range
                this.sigmaRoll = value.Normalize().Clamp(Angle.FromDegrees(0), Angle.FromDegrees(180));
                NotifyOfPropertyChange(nameof(SigmaRoll));
            }
        }

        /// <summary>
        /// Shows the MiniTilt panel exactly while a nested model exists.
        /// </summary>
        public Visibility IsMiniTiltVisible
        {
            get
            {
                if (ConfigureMiniTiltVM == null)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public ConfigureMiniTiltViewModel ConfigureMiniTiltVM
        {
            get => configureMiniTiltVM;
            set
            {
                if (value != configureMiniTiltVM)
                {
                    configureMiniTiltVM = value;
                    NotifyOfPropertyChange(nameof(ConfigureMiniTiltVM));
                    NotifyOfPropertyChange(nameof(IsMiniTiltVisible));
                }
            }
        }

        private RelayCommand okCommand;

        public ICommand OkCommand
        {
            get
            {
                if (okCommand == null)
                {
                    // Always executable; the lambda ignores its parameter.
                    okCommand = new RelayCommand(param => { OnOk(); }, param => true);
                }
                return okCommand;
            }
        }

        /// <summary>
        /// Writes the edited values back, then closes the dialog.
        /// </summary>
        private void OnOk()
        {
            cdlGyro.CdlGyroDataSentenceStrategy.Latency = latency;
            if(cdlGyro.CdlGyroDataSentenceStrategy.SentenceType != SentenceType)
            {
                // The type must be stored before SwitchTransport reads it. When the type is
                // unchanged, the transport is not rebuilt.
                cdlGyro.CdlGyroDataSentenceStrategy.SentenceType = SentenceType;
                cdlGyro.SwitchTransport();
            }
            cdlGyro.CdlGyroDataSentenceStrategy.SigmaHeading = SigmaHeading;
            cdlGyro.CdlGyroDataSentenceStrategy.SigmaPitch = SigmaPitch;
            cdlGyro.CdlGyroDataSentenceStrategy.SigmaRoll = SigmaRoll;

            if (ConfigureMiniTiltVM != null)
            {
                // Save writes into the same object CdlGyroConfiguration references, so it must run
                // before that object is handed over below.
                ConfigureMiniTiltVM.Save();
            }

            // Null after switching away from MiniTilt. For a type never set to MiniTilt, it is
            // whatever the strategy held at construction.
            cdlGyro.CdlGyroDataSentenceStrategy.CdlGyroConfiguration = CdlGyroConfiguration;
            // A true result tells MainViewModel's ShowDialog caller to persist the device.
            TryClose(true);
        }
    }
}
