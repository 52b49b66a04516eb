/*
 * Backs a wizard page where the user picks which USBL message decoders and which output strategy a
 * Usbl device uses, and keeps a shared list of follow-on configuration pages in step with those
 * picks. Assigning Device copies each strategy reference from the device into a field, seeds one
 * GeodesyStrategy from a projection strategy, and calls SetWizardPages. Each IsChecked setter
 * fills or clears its field, reusing the device's instance when it has one, then calls
 * SetWizardPages. SetWizardPages adds, refreshes or removes pages by display name and raises
 * change notices for the CanSelect properties that keep conflicting messages apart. The device's
 * strategy properties are reassigned only in SaveChanges, which also calls SwitchTransport when
 * the HPR400 or MHI decoder is added or dropped; RevertChanges reloads everything from the device.
 */
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using System.Collections.ObjectModel;
using System.Linq;

namespace ElleVo.IO.Usbl.ViewModels
{
    /// <summary>
    /// Each checkbox on the page maps to one strategy field, and a non-null field means that
    /// message is selected. Fields change through the Device setter and the IsChecked setters, and
    /// SetWizardPages may clear geodesyStrategy. Every one of these paths ends in SetWizardPages,
    /// so the page list matches the fields after each change.
    /// </summary>
    public class MessageSelectionPageViewModel : ConfigurationPageViewModelBase
    {
        /// <summary>
        /// The page collection supplied by the caller. This class adds and removes entries in it
        /// directly, matching pages by DisplayName, so the caller sees every change through the
        /// same instance.
        /// </summary>
        ObservableCollection<ConfigurationPageViewModelBase> configurationPages;

        /// <summary>
        /// The device being edited. Its strategy properties are read when Device is set and written
        /// back in SaveChanges. The check setters also read its existing strategies and its
        /// BeaconService when a box is turned on.
        /// </summary>
        Usbl device = null;
        /// <summary>
        /// One geodesy settings object shared by all projection messages: LBP, GPS, SSB with a
        /// projected CRS, GAPS with PTSAG, and LQF. It is handed to the Geodesy page, and
        /// SaveChanges copies its ProjectedCrs into those strategies. SetWizardPages sets it back
        /// to null whenever the Geodesy page is absent.
        /// </summary>
        GeodesyStrategy geodesyStrategy = null;
        /// <summary>
        /// These are the working strategies. They are reference types, so a field taken from the
        /// device points at the device's own object. Calls such as SetCartesianXY, SetSNS or a
        /// ProjectedCrs assignment change that object at once; only the device's property
        /// assignments wait for SaveChanges.
        /// </summary>
        Models.Hpr400DecodeStrategy hpr400DecodeStrategy = null;
        Models.UsblOutputStrategy outputStrategy = null;
        Models.PsimHrtDecodeStrategy psimHrtDecodeStrategy = null;
        Models.PsimLbpDecodeStrategy psimLbpDecodeStrategy = null;
        Models.PsimSsbDecodeStrategy psimSsbDecodeStrategy = null;
        Models.PsimSnsDecodeStrategy psimSnsDecodeStrategy = null;
        Models.PsimGpsDecodeStrategy psimGpsDecodeStrategy = null;
        Models.GapsPtsaDecodeStrategy gapsPtsaDecodeStrategy = null;
        Models.LinkQuestLqfDecodeStrategy linkQuestLqfDecodeStrategy = null;
        Models.LinkQuestTp2DecodeStrategy linkQuestTp2DecodeStrategy = null;
        Models.NautronixAsciiDecodeStrategy nautronixAsciiDecodeStrategy = null;
        Models.PsonUsblDecodeStrategy psonUsblDecodeStrategy = null;
        Models.MhiRovDecodeStrategy mhiRovDecodeStrategy = null;

        /// <summary>
        /// The page is shown with OK and Cancel buttons.
        /// </summary>
        public MessageSelectionPageViewModel(Usbl device, ObservableCollection<ConfigurationPageViewModelBase> pages) : base(DialogButtons.OkCancel)
        {
            DisplayName = LocalizedResources.Strings.MessageSelection;
            // The page list has to be stored before Device is assigned. The Device setter calls
            // SetWizardPages, which searches and changes configurationPages, and a null collection
            // would make FirstOrDefault throw.
            configurationPages = pages;

            Device = device;
        }

        /// <summary>
        /// Any combination passes, including none checked. Exclusion between messages is expressed
        /// through the CanSelect properties rather than here.
        /// </summary>
        public override bool IsValid()
        {
            return true;
        }

        /// <summary>
        /// The setter is protected, so outside code supplies the device only through the
        /// constructor. RevertChanges reuses the setter to reload all state.
        /// </summary>
        public Usbl Device
        {
            get { return device; }
            protected set
            {
                device = value;

                // Copy references from the device to the local variables
                // Copy the current decode strategies to this instance
                outputStrategy = device.OutputStrategy;
                hpr400DecodeStrategy = device.Hpr400DecodeStrategy;
                psimHrtDecodeStrategy = device.PsimHrtDecodeStrategy;
                psimLbpDecodeStrategy = device.PsimLbpDecodeStrategy;
                psimSsbDecodeStrategy = device.PsimSsbDecodeStrategy;
                psimSnsDecodeStrategy = device.PsimSnsDecodeStrategy;
                psimGpsDecodeStrategy = device.PsimGpsDecodeStrategy;
                gapsPtsaDecodeStrategy = device.GapsPtsaDecodeStrategy;
                linkQuestLqfDecodeStrategy = device.LinkQuestLqfDecodeStrategy;
                linkQuestTp2DecodeStrategy = device.LinkQuestTp2DecodeStrategy;
                nautronixAsciiDecodeStrategy = device.NautronixAsciiDecodeStrategy;
                psonUsblDecodeStrategy = device.PsonUsblDecodeStrategy;
                mhiRovDecodeStrategy = device.MhiRovDecodeStrategy;
                // geodesyStrategy is rebuilt from scratch on every assignment, so a reload
                // discards any GeodesyStrategy that earlier checkbox changes created.
                geodesyStrategy = null;

                // Set the Geodesy strategy
                if (psimSsbDecodeStrategy != null && psimSsbDecodeStrategy.UsesProjectedCrs)
                {
                    // Seeding order: SSB, only when it uses a projected CRS; then LBP; then GPS;
                    // then GAPS, only when it uses a projected CRS; then LQF. Only the first match
                    // is used. For example, a device holding both LBP and GPS strategies gets a
                    // GeodesyStrategy built from the LBP strategy.
                    geodesyStrategy = new GeodesyStrategy(psimSsbDecodeStrategy);
                }
                else if (psimLbpDecodeStrategy != null)
                {
                    geodesyStrategy = new GeodesyStrategy(psimLbpDecodeStrategy);
                }
                else if (psimGpsDecodeStrategy != null)
                {
                    geodesyStrategy = new GeodesyStrategy(psimGpsDecodeStrategy);
                }
                else if (gapsPtsaDecodeStrategy != null && gapsPtsaDecodeStrategy.UsesProjectedCrs)
                {
                    geodesyStrategy = new GeodesyStrategy(gapsPtsaDecodeStrategy);
                }
                else if (linkQuestLqfDecodeStrategy != null)
                {
                    geodesyStrategy = new GeodesyStrategy(linkQuestLqfDecodeStrategy);
                }

                // We need to set up the config pages to be displayed
                SetWizardPages();
            }
        }

        // HiPAP/HPR400V3 Decode Strategies are all binary and cannot be in conjunction
        public bool IsHipapSelected => Hpr400IsChecked
            || PsimSnsIsChecked
            || PsimSsbCartesianXYIsChecked
            || PsimSsbCartesianNEIsChecked
            || PsimSsbRadiansIsChecked
            || PsimSsbUtmIsChecked
            || PsimLbpIsChecked
            || PsimHrtIsChecked
            || PsimGpsIsChecked;

        /// <summary>
        /// True when any of the three GAPS PTSA flags is set. All three read the same
        /// gapsPtsaDecodeStrategy, so this is false whenever that field is null.
        /// </summary>
        public bool IsGapsSelected => GapsPtsagIsChecked
            || GapsPtsaxIsChecked
            || GapsPtsayIsChecked;

        /// <summary>
        /// These one-line groups feed the CanSelect rules and the Beacons test in SetWizardPages.
        /// IsNautronixSelected is used only in that Beacons test; Nautronix exclusion goes through
        /// CanSelectNautronix alone.
        /// </summary>
        public bool IsMHISelected => MHIROVIsChecked;
        public bool IsLinkQuestSelected => LinkQuestLqfIsChecked || LinkQuestTp2IsChecked;
        public bool IsNautronixSelected => NautronixIsChecked;

        // Check booleans for disabling radio buttons/checkboxes

        public bool CanSelectHipapAscii
            => !IsGapsSelected && !IsLinkQuestSelected && !Hpr400IsChecked;

        /// <summary>
        /// Binary HPR400 can be chosen only when GAPS, LinkQuest, MHI and every PSIM message are
        /// clear. Example: with LBP checked, PsimLbpIsChecked makes this false.
        /// CanSelectHipapAscii, in turn, is false while Hpr400IsChecked is true, so HPR400 and the
        /// PSIM messages exclude each other in both directions. This rule does not test
        /// Hpr400IsChecked itself, so it stays true while HPR400 alone is checked and that box can
        /// be cleared.
        /// </summary>
        public bool CanSelectHipapBinary
            => !IsGapsSelected
            && !IsLinkQuestSelected
            && !IsMHISelected
            && !PsimSnsIsChecked
            && !PsimSsbCartesianXYIsChecked
            && !PsimSsbCartesianNEIsChecked
            && !PsimSsbRadiansIsChecked
            && !PsimSsbUtmIsChecked
            && !PsimLbpIsChecked
            && !PsimHrtIsChecked
            && !PsimGpsIsChecked;

        /// <summary>
        /// GAPS conflicts with every HiPAP message (PSIM or HPR400) and with LinkQuest. It does not
        /// test MHI, Nautronix or PSON; MHI excludes GAPS from its own side in CanSelectMHI.
        /// </summary>
        public bool CanSelectGaps
            => !IsHipapSelected && !IsLinkQuestSelected;

        /// <summary>
        /// Becomes false as soon as an output strategy is present, whether it came from the device
        /// or from a check.
        /// </summary>
        public bool CanSelectOutput
            => !OutputStrategyIsChecked;

        public bool CanSelectNautronix
            => !NautronixIsChecked;

        /// <summary>
        /// The three GAPS sentences exclude each other. Each one is selectable only when GAPS is
        /// allowed and neither of the other two is set. Example: with PTSAX checked, CanSelectPtsag
        /// and CanSelectPtsay are false, while CanSelectPtsax stays true so PTSAX can be cleared.
        /// </summary>
        public bool CanSelectPtsag
            => CanSelectGaps
            && !GapsPtsaxIsChecked
            && !GapsPtsayIsChecked;

        public bool CanSelectPtsay
            => CanSelectGaps
            && !GapsPtsaxIsChecked
            && !GapsPtsagIsChecked;

        public bool CanSelectPtsax
            => CanSelectGaps
            && !GapsPtsayIsChecked
            && !GapsPtsagIsChecked;

        /// <summary>
        /// LinkQuest conflicts with HiPAP and GAPS. Within LinkQuest, LQF and TP2 then exclude each
        /// other in the same way as the GAPS trio.
        /// </summary>
        public bool CanSelectLinkQuest
            => !IsHipapSelected && !IsGapsSelected;

        public bool CanSelectLinkQuestLqf
            => CanSelectLinkQuest && !LinkQuestTp2IsChecked;

        public bool CanSelectLinkQuestTp2
            => CanSelectLinkQuest && !LinkQuestLqfIsChecked;

        /// <summary>
        /// MHI ROV needs every HiPAP, GAPS and LinkQuest box clear. The opposite direction is
        /// enforced in CanSelectHipapBinary through IsMHISelected.
        /// </summary>
        public bool CanSelectMHI
            => !IsHipapSelected && !IsGapsSelected && !IsLinkQuestSelected;

        /// <summary>
        /// Checked state is simply whether the field is non-null. On check the setter takes the
        /// device's HPR400 strategy, so settings already on that object come back, and it
        /// constructs a new one only when the device has none. Unlike most setters below, it does
        /// not test the field first, so checking again while already checked replaces the field
        /// with the device's instance.
        /// </summary>
        public bool Hpr400IsChecked
        {
            get => hpr400DecodeStrategy != null;
            set
            {
                if (value) // Checked now
                {
                    hpr400DecodeStrategy = device.Hpr400DecodeStrategy;
                    if (hpr400DecodeStrategy == null)
                    {
                        hpr400DecodeStrategy = new Models.Hpr400DecodeStrategy(device, device.BeaconService);
                    }
                }
                else if (hpr400DecodeStrategy != null)
                {
                    hpr400DecodeStrategy = null;
                }

                // Update the config pages
                SetWizardPages();
            }
        }

        /// <summary>
        /// HRT uses the same reuse-or-create pattern as HPR400. It has no geodesy or SNS
        /// interaction, and only a Time page depends on it.
        /// </summary>
        public bool PsimHrtIsChecked
        {
            get => psimHrtDecodeStrategy != null;
            set
            {
                if (value) // Checked now
                {
                    psimHrtDecodeStrategy = device.PsimHrtDecodeStrategy;
                    if (psimHrtDecodeStrategy == null)
                    {
                        psimHrtDecodeStrategy = new Models.PsimHrtDecodeStrategy(device, device.BeaconService);
                    }
                }
                else if (psimHrtDecodeStrategy != null)
                {
                    psimHrtDecodeStrategy = null;
                }

                // Update the config pages
                SetWizardPages();
            }
        }

        /// <summary>
        /// GPS carries a projected CRS, so checking it also joins the shared geodesy settings. Its
        /// new strategy is constructed with the device only, without the beacon service.
        /// </summary>
        public bool PsimGpsIsChecked
        {
            get => psimGpsDecodeStrategy != null;
            set
            {
                if (value) // Checked now
                {
                    psimGpsDecodeStrategy = device.PsimGpsDecodeStrategy;
                    if (psimGpsDecodeStrategy == null)
                    {
                        psimGpsDecodeStrategy = new Models.PsimGpsDecodeStrategy(device);
                    }

                    // Use the first geodesy strategy if it exists
                    if (geodesyStrategy != null)
                    {
                        // An existing GeodesyStrategy wins, and GPS adopts its CRS so all
                        // projection messages share one. Otherwise the strategy's own CRS, for
                        // example one kept on the device's instance, seeds a new GeodesyStrategy.
                        // Failing both, the default CRS is assigned first, so this branch does not
                        // build a GeodesyStrategy from a null CRS.
                        psimGpsDecodeStrategy.ProjectedCrs = geodesyStrategy.ProjectedCrs;
                    }
                    else if (psimGpsDecodeStrategy.ProjectedCrs != null)
                    {
                        geodesyStrategy = new GeodesyStrategy(psimGpsDecodeStrategy);
                    }
                    else
                    {
                        psimGpsDecodeStrategy.ProjectedCrs = Models.UsblDecodeStrategy.DefaultProjectedCrs;
                        geodesyStrategy = new GeodesyStrategy(psimGpsDecodeStrategy);
                    }
                }
                else if (psimGpsDecodeStrategy != null)
                {
                    // Clearing the field removes GPS from the Geodesy page condition in
                    // SetWizardPages. If no other projection message remains, that page is removed
                    // and geodesyStrategy goes back to null.
                    psimGpsDecodeStrategy = null;
                }

                // Update the config pages
                SetWizardPages();
            }
        }

        /// <summary>
        /// LBP follows the GPS pattern for geodesy and also copies the current SNS state into the
        /// strategy. Checking LBP after SNS therefore gives the same flags as checking SNS after
        /// LBP.
        /// </summary>
        public bool PsimLbpIsChecked
        {
            get => psimLbpDecodeStrategy != null;
            set
            {
                if (value) // Checked now
                {
                    psimLbpDecodeStrategy = device.PsimLbpDecodeStrategy;
                    if (psimLbpDecodeStrategy == null)
                    {
                        psimLbpDecodeStrategy = new Models.PsimLbpDecodeStrategy(device, device.BeaconService);
                    }
                    // PsimSnsIsChecked reads whether psimSnsDecodeStrategy is non-null at this
                    // moment.
                    psimLbpDecodeStrategy.SetSNS(PsimSnsIsChecked);

                    // Use the first geodesy strategy if it exists
                    if (geodesyStrategy != null)
                    {
                        psimLbpDecodeStrategy.ProjectedCrs = geodesyStrategy.ProjectedCrs;
                    }
                    else if (psimLbpDecodeStrategy.ProjectedCrs != null)
                    {
                        geodesyStrategy = new GeodesyStrategy(psimLbpDecodeStrategy);
                    }
                    else
                    {
                        psimLbpDecodeStrategy.ProjectedCrs = Models.UsblDecodeStrategy.DefaultProjectedCrs;
                        geodesyStrategy = new GeodesyStrategy(psimLbpDecodeStrategy);
                    }
                }
                else if (psimLbpDecodeStrategy != null)
                {
                    // ProjectedCrs is cleared on the object before the field is dropped. When that
                    // object is the device's own instance, the device's CRS is cleared right away
                    // rather than at SaveChanges.
                    psimLbpDecodeStrategy.ProjectedCrs = null;
                    psimLbpDecodeStrategy = null;
                }

                // Update the config pages
                SetWizardPages();
            }
        }

        /// <summary>
        /// SNS has no pages of its own in SetWizardPages and does not count toward the Beacons
        /// page. Its effect is to pass the new value to any SSB and LBP strategy through SetSNS,
        /// and to the PSIMSSB-Configuration page, which receives PsimSnsIsChecked when that page is
        /// first created.
        /// </summary>
        public bool PsimSnsIsChecked
        {
            get => psimSnsDecodeStrategy != null;
            set
            {
                if (value) // Checked now
                {
                    psimSnsDecodeStrategy = device.PsimSnsDecodeStrategy;
                    if (psimSnsDecodeStrategy == null)
                    {
                        psimSnsDecodeStrategy = new Models.PsimSnsDecodeStrategy(device, device.BeaconService);
                    }
                }
                else if (psimSnsDecodeStrategy != null)
                {
                    psimSnsDecodeStrategy = null;
                }

                // These calls run for both check and uncheck, so existing SSB and LBP strategies
                // end up with the same SNS flag as the box.
                if (psimSsbDecodeStrategy != null)
                {
                    psimSsbDecodeStrategy.SetSNS(value);
                }
                if (psimLbpDecodeStrategy != null)
                {
                    psimLbpDecodeStrategy.SetSNS(value);
                }

                // Update the config pages
                SetWizardPages();
            }
        }

        /// <summary>
        /// The four PSIM SSB boxes (Cartesian XY, Cartesian NE, UTM and radians) share one
        /// psimSsbDecodeStrategy, and each box is a flag on it. The field is reused if already set,
        /// else taken from the device, else created. The strategy is dropped only when no flag
        /// remains set, Polar included.
        /// </summary>
        public bool PsimSsbCartesianXYIsChecked
        {
            get => psimSsbDecodeStrategy != null && psimSsbDecodeStrategy.HasCartesianXY;
            set
            {
                if (value) // Checked now
                {
                    if (psimSsbDecodeStrategy == null)
                    {
                        psimSsbDecodeStrategy = device.PsimSsbDecodeStrategy;
                    }
                    if (psimSsbDecodeStrategy == null)
                    {
                        psimSsbDecodeStrategy = new Models.PsimSsbDecodeStrategy(device, device.BeaconService);
                    }
                    // XY and Polar are switched together, so Polar follows XY on and off and has
                    // no property of its own here. XY does not touch geodesy; among the SSB boxes
                    // only UTM and radians set up a CRS.
                    psimSsbDecodeStrategy.SetCartesianXY(value);
                    psimSsbDecodeStrategy.SetPolar(value); // We also check Polar
                    psimSsbDecodeStrategy.SetSNS(PsimSnsIsChecked); // Sync with SNS
                }
                else if (psimSsbDecodeStrategy != null)
                {
                    psimSsbDecodeStrategy.SetCartesianXY(value);
                    psimSsbDecodeStrategy.SetPolar(value); // We also un-check Polar
                    // Example: with XY and UTM checked, unchecking XY clears XY and Polar. HasUTM
                    // keeps IsSsbDecodeStrategyInUse true, so the strategy and its CRS stay.
                    if (!IsSsbDecodeStrategyInUse)
                    {
                        psimSsbDecodeStrategy.ProjectedCrs = null;
                        psimSsbDecodeStrategy = null;
                    }
                }

                // Update the config pages
                SetWizardPages();
            }
        }

        /// <summary>
        /// Works like the XY setter without the Polar flag; checking NE does not touch geodesy.
        /// </summary>
        public bool PsimSsbCartesianNEIsChecked
        {
            get => psimSsbDecodeStrategy != null && psimSsbDecodeStrategy.HasCartesianNE;
            set
            {
                if (value) // Checked now
                {
                    if (psimSsbDecodeStrategy == null)
                    {
                        psimSsbDecodeStrategy = device.PsimSsbDecodeStrategy;
                    }
                    if (psimSsbDecodeStrategy == null)
                    {
                        psimSsbDecodeStrategy = new Models.PsimSsbDecodeStrategy(device, device.BeaconService);
                    }
                    psimSsbDecodeStrategy.SetCartesianNE(value);
                    psimSsbDecodeStrategy.SetSNS(PsimSnsIsChecked); // Sync with SNS
                }
                else if (psimSsbDecodeStrategy != null)
                {
                    psimSsbDecodeStrategy.SetCartesianNE(value);
                    if (!IsSsbDecodeStrategyInUse)
                    {
                        psimSsbDecodeStrategy.ProjectedCrs = null;
                        psimSsbDecodeStrategy = null;
                    }
                }

                // Update the config pages
                SetWizardPages();
            }
        }

        /// <summary>
        /// UTM joins the shared geodesy settings when checked, with the same precedence as GPS: an
        /// existing GeodesyStrategy first, then the strategy's own CRS, then the default.
        /// </summary>
        public bool PsimSsbUtmIsChecked
        {
            get => psimSsbDecodeStrategy != null && psimSsbDecodeStrategy.HasUTM;
            set
            {
                if (value) // Checked now
                {
                    if (psimSsbDecodeStrategy == null)
                    {
                        psimSsbDecodeStrategy = device.PsimSsbDecodeStrategy;
                    }
                    if (psimSsbDecodeStrategy == null)
                    {
                        psimSsbDecodeStrategy = new Models.PsimSsbDecodeStrategy(device, device.BeaconService);
                    }
                    psimSsbDecodeStrategy.SetUTM(value);
                    psimSsbDecodeStrategy.SetSNS(PsimSnsIsChecked); // Sync with SNS

                    // Use the first geodesy strategy if it exists
                    if (geodesyStrategy != null)
                    {
                        psimSsbDecodeStrategy.ProjectedCrs = geodesyStrategy.ProjectedCrs;
                    }
                    else if (psimSsbDecodeStrategy.ProjectedCrs != null)
                    {
                        geodesyStrategy = new GeodesyStrategy(psimSsbDecodeStrategy);
                    }
                    else
                    {

                        psimSsbDecodeStrategy.ProjectedCrs = Models.UsblDecodeStrategy.DefaultProjectedCrs;
                        geodesyStrategy = new GeodesyStrategy(psimSsbDecodeStrategy);
                    }
                }
                else if (psimSsbDecodeStrategy != null)
                {
                    // After UTM is cleared, other flags may still keep the strategy in use. If it
                    // then no longer uses a projected CRS, its CRS is cleared but the object is
                    // kept; if UsesProjectedCrs is still true, the CRS stays. Example: with UTM
                    // and XY checked, unchecking UTM keeps the object through XY and clears the
                    // CRS whenever UsesProjectedCrs reports false.
                    psimSsbDecodeStrategy.SetUTM(value);
                    if (IsSsbDecodeStrategyInUse)
                    {
                        if (!psimSsbDecodeStrategy.UsesProjectedCrs)
                        {
                            psimSsbDecodeStrategy.ProjectedCrs = null;
                        }
                    }
                    else
                    {
                        psimSsbDecodeStrategy.ProjectedCrs = null;
                        psimSsbDecodeStrategy = null;
                    }
                }

                // Update the config pages
                SetWizardPages();
            }
        }

        /// <summary>
        /// Radians works the same way as the UTM setter, with the radians flag in place of UTM.
        /// </summary>
        public bool PsimSsbRadiansIsChecked
        {
            get => psimSsbDecodeStrategy != null && psimSsbDecodeStrategy.HasRadians;
            set
            {
                if (value) // Checked now
                {
                    if (psimSsbDecodeStrategy == null)
                    {
                        psimSsbDecodeStrategy = device.PsimSsbDecodeStrategy;
                    }
                    if (psimSsbDecodeStrategy == null)
                    {
                        psimSsbDecodeStrategy = new Models.PsimSsbDecodeStrategy(device, device.BeaconService);
                    }
                    psimSsbDecodeStrategy.SetRadians(value);
                    psimSsbDecodeStrategy.SetSNS(PsimSnsIsChecked); // Sync with SNS

                    // Use the first geodesy strategy if it exists
                    if (geodesyStrategy != null)
                    {
                        psimSsbDecodeStrategy.ProjectedCrs = geodesyStrategy.ProjectedCrs;
                    }
                    else if (psimSsbDecodeStrategy.ProjectedCrs != null)
                    {
                        geodesyStrategy = new GeodesyStrategy(psimSsbDecodeStrategy);
                    }
                    else
                    {
                        psimSsbDecodeStrategy.ProjectedCrs = Models.UsblDecodeStrategy.DefaultProjectedCrs;
                        geodesyStrategy = new GeodesyStrategy(psimSsbDecodeStrategy);
                    }
                }
                else if (psimSsbDecodeStrategy != null)
                {
                    psimSsbDecodeStrategy.SetRadians(value);
                    if (IsSsbDecodeStrategyInUse)
                    {
                        if (!psimSsbDecodeStrategy.UsesProjectedCrs)
                        {
                            psimSsbDecodeStrategy.ProjectedCrs = null;
                        }
                    }
                    else
                    {
                        psimSsbDecodeStrategy.ProjectedCrs = null;
                        psimSsbDecodeStrategy = null;
                    }
                }

                // Update the config pages
                SetWizardPages();
            }
        }

        /// <summary>
        /// True when the SSB strategy has any of its five flags set. Each uncheck path tests this
        /// after clearing its own flag, to decide whether the shared strategy must stay. Polar
        /// counts here even though only the XY setter changes it.
        /// </summary>
        private bool IsSsbDecodeStrategyInUse
            => psimSsbDecodeStrategy != null && (psimSsbDecodeStrategy.HasCartesianXY || psimSsbDecodeStrategy.HasPolar || psimSsbDecodeStrategy.HasCartesianNE || psimSsbDecodeStrategy.HasRadians || psimSsbDecodeStrategy.HasUTM);

        /// <summary>
        /// All three GAPS sentences share gapsPtsaDecodeStrategy, and only PTSAG joins the geodesy
        /// settings. This matches SetWizardPages and SaveChanges, where GAPS counts as a projection
        /// message only while IsSag is set.
        /// </summary>
        public bool GapsPtsagIsChecked
        {
            get => gapsPtsaDecodeStrategy != null && gapsPtsaDecodeStrategy.IsSag;
            set
            {
                if (value) // Checked now
                {
                    if (gapsPtsaDecodeStrategy == null)
                    {
                        gapsPtsaDecodeStrategy = device.GapsPtsaDecodeStrategy;
                    }
                    if (gapsPtsaDecodeStrategy == null)
                    {
                        gapsPtsaDecodeStrategy = new Models.GapsPtsaDecodeStrategy(device, device.BeaconService);
                    }
                    gapsPtsaDecodeStrategy.SetSag(value);

                    // Use the first geodesy strategy if it exists
                    if (geodesyStrategy != null)
                    {
                        gapsPtsaDecodeStrategy.ProjectedCrs = geodesyStrategy.ProjectedCrs;
                    }
                    else if (gapsPtsaDecodeStrategy.ProjectedCrs != null)
                    {
                        geodesyStrategy = new GeodesyStrategy(gapsPtsaDecodeStrategy);
                    }
                    else
                    {
                        gapsPtsaDecodeStrategy.ProjectedCrs = Models.UsblDecodeStrategy.DefaultProjectedCrs;
                        geodesyStrategy = new GeodesyStrategy(gapsPtsaDecodeStrategy);
                    }
                }
                else if (gapsPtsaDecodeStrategy != null)
                {
                    // After PTSAG is unchecked the CRS is cleared. The strategy itself is dropped
                    // only when neither PTSAX nor PTSAY is still set on it.
                    gapsPtsaDecodeStrategy.SetSag(value);
                    gapsPtsaDecodeStrategy.ProjectedCrs = null;
                    if (!gapsPtsaDecodeStrategy.IsSax && !gapsPtsaDecodeStrategy.IsSay)
                    {
                        gapsPtsaDecodeStrategy.ProjectedCrs = null;
                        gapsPtsaDecodeStrategy = null;
                    }
                }

                // Update the config pages
                SetWizardPages();
            }
        }

        /// <summary>
        /// PTSAX and PTSAY switch their flag without touching geodesy. The shared object is
        /// dropped, with its CRS cleared, once no GAPS flag remains.
        /// </summary>
        public bool GapsPtsaxIsChecked
        {
            get => gapsPtsaDecodeStrategy != null && gapsPtsaDecodeStrategy.IsSax;
            set
            {
                if (value) // Checked now
                {
                    if (gapsPtsaDecodeStrategy == null)
                    {
                        gapsPtsaDecodeStrategy = device.GapsPtsaDecodeStrategy;
                    }
                    if (gapsPtsaDecodeStrategy == null)
                    {
                        gapsPtsaDecodeStrategy = new Models.GapsPtsaDecodeStrategy(device, device.BeaconService);
                    }
                    gapsPtsaDecodeStrategy.SetSax(value);
                }
                else if (gapsPtsaDecodeStrategy != null)
                {
                    gapsPtsaDecodeStrategy.SetSax(value);
                    if (!gapsPtsaDecodeStrategy.IsSag && !gapsPtsaDecodeStrategy.IsSay)
                    {
                        gapsPtsaDecodeStrategy.ProjectedCrs = null;
                        gapsPtsaDecodeStrategy = null;
                    }
                }

                // Update the config pages
                SetWizardPages();
            }
        }

        public bool GapsPtsayIsChecked
        {
            get => gapsPtsaDecodeStrategy != null && gapsPtsaDecodeStrategy.IsSay;
            set
            {
                if (value) // Checked now
                {
                    if (gapsPtsaDecodeStrategy == null)
                    {
                        gapsPtsaDecodeStrategy = device.GapsPtsaDecodeStrategy;
                    }
                    if (gapsPtsaDecodeStrategy == null)
                    {
                        gapsPtsaDecodeStrategy = new Models.GapsPtsaDecodeStrategy(device, device.BeaconService);
                    }
                    gapsPtsaDecodeStrategy.SetSay(value);
                }
                else if (gapsPtsaDecodeStrategy != null)
                {
                    gapsPtsaDecodeStrategy.SetSay(value);
                    if (!gapsPtsaDecodeStrategy.IsSag && !gapsPtsaDecodeStrategy.IsSax)
                    {
                        gapsPtsaDecodeStrategy.ProjectedCrs = null;
                        gapsPtsaDecodeStrategy = null;
                    }
                }

                // Update the config pages
                SetWizardPages();
            }
        }

        /// <summary>
        /// Checking LQF always assigns the default CRS and replaces geodesyStrategy with one built
        /// from LQF, even when another projection message already created one. It does not adopt an
        /// existing CRS the way the other projection setters do.
        /// </summary>
        public bool LinkQuestLqfIsChecked
        {
            get => linkQuestLqfDecodeStrategy != null;
            set
            {
                if (value) // Checked now
                {
                    if (linkQuestLqfDecodeStrategy == null)
                    {
                        linkQuestLqfDecodeStrategy = device.LinkQuestLqfDecodeStrategy;
                    }
                    if (linkQuestLqfDecodeStrategy == null)
                    {
                        linkQuestLqfDecodeStrategy = new Models.LinkQuestLqfDecodeStrategy(device, device.BeaconService);
                    }
                    linkQuestLqfDecodeStrategy.ProjectedCrs = Models.UsblDecodeStrategy.DefaultProjectedCrs;
                    geodesyStrategy = new GeodesyStrategy(linkQuestLqfDecodeStrategy);
                }
                else if (linkQuestLqfDecodeStrategy != null)
                {
                    // The CRS is cleared on the object before the field is dropped, as in the LBP
                    // setter.
                    linkQuestLqfDecodeStrategy.ProjectedCrs = null;
                    linkQuestLqfDecodeStrategy = null;
                }

                // Update the config pages
                SetWizardPages();
            }
        }

        /// <summary>
        /// TP2 uses the reuse-or-create pattern with no geodesy. SetWizardPages gives it a Time
        /// page and an offsets page.
        /// </summary>
        public bool LinkQuestTp2IsChecked
        {
            get => linkQuestTp2DecodeStrategy != null;
            set
            {
                if (value) // Checked now
                {
                    if (linkQuestTp2DecodeStrategy == null)
                    {
                        linkQuestTp2DecodeStrategy = device.LinkQuestTp2DecodeStrategy;
                    }
                    if (linkQuestTp2DecodeStrategy == null)
                    {
                        linkQuestTp2DecodeStrategy = new Models.LinkQuestTp2DecodeStrategy(device, device.BeaconService);
                    }
                }
                else if (linkQuestTp2DecodeStrategy != null)
                {
                    linkQuestTp2DecodeStrategy = null;
                }

                // Update the config pages
                SetWizardPages();
            }
        }

        /// <summary>
        /// The output strategy is taken from the field, then from the device, and otherwise created
        /// with a fresh UsblOutputConfig. It adds only the Output page and takes part in no
        /// exclusion rule besides CanSelectOutput.
        /// </summary>
        public bool OutputStrategyIsChecked
        {
            get => outputStrategy != null;
            set
            {
                if (value) // Checked now
                {
                    if (outputStrategy == null)
                    {
                        outputStrategy = device.OutputStrategy;
                    }
                    if (outputStrategy == null)
                    {
                        outputStrategy = new Models.UsblOutputStrategy(device, new Models.UsblOutputConfig());
                    }
                }
                else if (outputStrategy != null)
                {
                    outputStrategy = null;
                }

                // Update the config pages
                SetWizardPages();
            }
        }

        /// <summary>
        /// Nautronix ASCII uses reuse-or-create. It counts toward the Beacons page and drives three
        /// Nautronix pages.
        /// </summary>
        public bool NautronixIsChecked
        {
            get => nautronixAsciiDecodeStrategy != null;
            set
            {
                if (value) // Checked now
                {
                    if (nautronixAsciiDecodeStrategy == null)
                    {
                        nautronixAsciiDecodeStrategy = device.NautronixAsciiDecodeStrategy;
                    }
                    if (nautronixAsciiDecodeStrategy == null)
                    {
                        nautronixAsciiDecodeStrategy = new Models.NautronixAsciiDecodeStrategy(device, device.BeaconService);
                    }
                }
                else if (nautronixAsciiDecodeStrategy != null)
                {
                    nautronixAsciiDecodeStrategy = null;
                }

                // Update the config pages
                SetWizardPages();
            }
        }

        /// <summary>
        /// PSON USBL has no CanSelect rule and no selection group here. It affects only the Beacons
        /// page and the two PSONUSBL pages.
        /// </summary>
        public bool PsonUsblIsChecked
        {
            get => psonUsblDecodeStrategy != null;
            set
            {
                if (value) // Checked now
                {
                    if (psonUsblDecodeStrategy == null)
                    {
                        psonUsblDecodeStrategy = device.PsonUsblDecodeStrategy;
                    }
                    if (psonUsblDecodeStrategy == null)
                    {
                        psonUsblDecodeStrategy = new Models.PsonUsblDecodeStrategy(device, device.BeaconService);
                    }
                }
                else if (psonUsblDecodeStrategy != null)
                {
                    psonUsblDecodeStrategy = null;
                }

                // Update the config pages
                SetWizardPages();
            }
        }

        /// <summary>
        /// MHI ROV uses reuse-or-create. Adding or removing it is one of the changes that makes
        /// SaveChanges call SwitchTransport.
        /// </summary>
        public bool MHIROVIsChecked
        {
            get => mhiRovDecodeStrategy != null;
            set
            {
                if (value) // Checked now
                {
                    if (mhiRovDecodeStrategy == null)
                    {
                        mhiRovDecodeStrategy = device.MhiRovDecodeStrategy;
                    }
                    if (mhiRovDecodeStrategy == null)
                    {
                        mhiRovDecodeStrategy = new Models.MhiRovDecodeStrategy(device, device.BeaconService);
                    }
                }
                else if (mhiRovDecodeStrategy != null)
                {
                    mhiRovDecodeStrategy = null;
                }

                // Update the config pages
                SetWizardPages();
            }
        }

        /// <summary>
        /// Reconciles configurationPages with the current fields, using each page's DisplayName
        /// string as its only key. A page is added when its strategy exists and no page of that
        /// name is present. Some present pages are refreshed in place and others are left alone,
        /// and a page is removed once its strategy is gone. AddPage appends, so each new page goes
        /// to the end of the list as it stood when it was added. Every field change must be
        /// followed by a call here.
        /// </summary>
        private void SetWizardPages()
        {
            // Determine if we need to access beacons
            if (hpr400DecodeStrategy != null
                || psimHrtDecodeStrategy != null
                || psimLbpDecodeStrategy != null
                || psimSsbDecodeStrategy != null
                || IsGapsSelected
                || IsLinkQuestSelected
                || IsNautronixSelected
                || IsMHISelected
                || PsonUsblIsChecked)
            {
                // The Beacons page is needed for HPR400, HRT, LBP, any SSB flag, GAPS, LinkQuest,
                // Nautronix, MHI or PSON. GPS, SNS and output alone do not add it. Example: with
                // only GPS checked, the else branch removes any Beacons page.
                if (!PageExists("Beacons"))
                {
                    AddPage(new AccessBeaconsViewModel("Beacons"));
                }
            }
            else
            {
                if (PageExists("Beacons"))
                {
                    RemovePage(configurationPages.FirstOrDefault(p => p.DisplayName == "Beacons"));
                }
            }

            // Determine if we need to configure the geodesy settings
            // Only needs to configure if the MSG  is a Projection message (LBP, fixedSSB, or PSIMGPS)
            if (geodesyStrategy != null && (psimLbpDecodeStrategy != null || (psimSsbDecodeStrategy != null && psimSsbDecodeStrategy.UsesProjectedCrs) || psimGpsDecodeStrategy != null || (gapsPtsaDecodeStrategy != null && gapsPtsaDecodeStrategy.IsSag) || linkQuestLqfDecodeStrategy != null))
            {
                // The Geodesy page appears only when a GeodesyStrategy exists and at least one
                // projection message is selected. The page is built around the geodesyStrategy
                // instance current at that moment and is not recreated while it stays in the list.
                if (!PageExists("Geodesy"))
                {
                    AddPage(new ConfigureGeodesyViewModel(geodesyStrategy, "Geodesy"));
                }
            }
            else
            {
                if (PageExists("Geodesy"))
                {
                    RemovePage(configurationPages.FirstOrDefault(p => p.DisplayName == "Geodesy"));
                }
            }

            // Let's start by configuring the HPR400
            if (hpr400DecodeStrategy != null)
            {
                // Deal with the timestamp Config
                if (!PageExists("HPR400-Time"))
                {
                    // When the page already exists it is refreshed in place instead of being
                    // replaced, so its position in the list does not change.
                    AddPage(new ConfigureTimestampOptionsViewModel(hpr400DecodeStrategy, "HPR400-Time"));
                }
                else
                {
                    (GetPage("HPR400-Time") as ConfigureTimestampOptionsViewModel).RefreshUsblPages();
                }

                // Create new, or refresh the Hpr data type configurations
                if (!PageExists("HPR400-Data Type"))
                {
                    AddPage(new ConfigureHpr400ViewModel(hpr400DecodeStrategy, "HPR400-Data Type"));
                }
                else
                {
                    (GetPage("HPR400-Data Type") as ConfigureHpr400ViewModel).Refresh();
                }

                // Access offset settings if they exist for the HPR400V3
                if (hpr400DecodeStrategy.UsesOffsets)
                {
                    // The offsets page follows UsesOffsets on the strategy object, so it is added
                    // or removed on any later call, even when the HPR400 box itself has not
                    // changed.
                    if (!PageExists("HPR400-Configuration"))
                    {
                        AddPage(new ConfigureUsblOffsetsViewModel(hpr400DecodeStrategy, "HPR400-Configuration"));
                    }
                }
                else
                {
                    if (PageExists("HPR400-Configuration"))
                    {
                        RemovePage(configurationPages.FirstOrDefault(p => p.DisplayName == "HPR400-Configuration"));
                    }
                }
            }
            else
            {
                if (PageExists("HPR400-Time"))
                {
                    RemovePage(configurationPages.FirstOrDefault(p => p.DisplayName == "HPR400-Time"));
                }
                if (PageExists("HPR400-Data Type"))
                {
                    RemovePage(configurationPages.FirstOrDefault(p => p.DisplayName == "HPR400-Data Type"));
                }
                if (PageExists("HPR400-Configuration"))
                {
                    RemovePage(configurationPages.FirstOrDefault(p => p.DisplayName == "HPR400-Configuration"));
                }
            }

            // Now we access the PsimSsbDecodeStrategy configurations
            if (psimSsbDecodeStrategy != null)
            {
                // Deal with the timestamp Config
                if (!PageExists("PSIMSSB-Time"))
                {
                    // SSB pages are tied to the presence of the strategy rather than to any one
                    // flag. Toggling SSB formats while at least one flag stays set keeps these
                    // pages and refreshes them.
                    AddPage(new ConfigureTimestampOptionsViewModel(psimSsbDecodeStrategy, "PSIMSSB-Time"));
                }
                else
                {
                    (GetPage("PSIMSSB-Time") as ConfigureTimestampOptionsViewModel).RefreshUsblPages();
                }

                if (!PageExists("PSIMSSB-Additional Data"))
                {
                    AddPage(new ConfigureSsbAdditionalDataViewModel(psimSsbDecodeStrategy, "PSIMSSB-Additional Data"));
                }
                else
                {
                    (GetPage("PSIMSSB-Additional Data") as ConfigureSsbAdditionalDataViewModel).Refresh();
                }

                // Access offset settings if they exist for the PSIMSSB
                if (psimSsbDecodeStrategy.UsesOffsets)
                {
                    if (!PageExists("PSIMSSB-Configuration"))
                    {
                        // The SNS state is passed only when this page is created. An existing page
                        // is left in place, so later SNS changes do not rebuild it.
                        AddPage(new ConfigureUsblOffsetsViewModel(psimSsbDecodeStrategy, "PSIMSSB-Configuration", PsimSnsIsChecked));
                    }
                }
                else
                {
                    if (PageExists("PSIMSSB-Configuration"))
                    {
                        RemovePage(configurationPages.FirstOrDefault(p => p.DisplayName == "PSIMSSB-Configuration"));
                    }
                }
            }
            else
            {
                if (PageExists("PSIMSSB-Time"))
                {
                    RemovePage(configurationPages.FirstOrDefault(p => p.DisplayName == "PSIMSSB-Time"));
                }
                if (PageExists("PSIMSSB-Configuration"))
                {
                    RemovePage(configurationPages.FirstOrDefault(p => p.DisplayName == "PSIMSSB-Configuration"));
                }
                if (PageExists("PSIMSSB-Additional Data"))
                {
                    RemovePage(configurationPages.FirstOrDefault(p => p.DisplayName == "PSIMSSB-Additional Data"));
                }
            }

            // Now we access the PsimLbpDecodeStrategy configurations
            if (psimLbpDecodeStrategy != null)
            {
                // Deal with the timestamp Config
                if (!PageExists("PSIMLBP-Time"))
                {
                    AddPage(new ConfigureTimestampOptionsViewModel(psimLbpDecodeStrategy, "PSIMLBP-Time"));
                }
                else
                {
                    (GetPage("PSIMLBP-Time") as ConfigureTimestampOptionsViewModel).RefreshUsblPages();
                }

                // The LBP configuration page is created once and, unlike the LBP Time page, is not
                // refreshed on later calls.
                if (!PageExists("PSIMLBP-Configuration"))
                {
                    AddPage(new ConfigurePsimLbpViewModel(psimLbpDecodeStrategy, "PSIMLBP-Configuration"));
                }
            }
            else
            {
                if (PageExists("PSIMLBP-Time"))
                {
                    RemovePage(configurationPages.FirstOrDefault(p => p.DisplayName == "PSIMLBP-Time"));
                }
                if (PageExists("PSIMLBP-Configuration"))
                {
                    RemovePage(configurationPages.FirstOrDefault(p => p.DisplayName == "PSIMLBP-Configuration"));
                }
            }

            // Now we access the PsimHrtDecodeStrategy configurations
            if (psimHrtDecodeStrategy != null)
            {
                // Deal with the timestamp Config
                if (!PageExists("PSIMHRT-Time"))
                {
                    // HRT gets only a Time page, and an existing one is not refreshed; GPS below
                    // is handled the same way.
                    AddPage(new ConfigureTimestampOptionsViewModel(psimHrtDecodeStrategy, "PSIMHRT-Time"));
                }
            }
            else
            {
                if (PageExists("PSIMHRT-Time"))
                {
                    RemovePage(configurationPages.FirstOrDefault(p => p.DisplayName == "PSIMHRT-Time"));
                }
            }

            // Now we access the PsimGpsDecodeStrategy configurations
            if (psimGpsDecodeStrategy != null)
            {
                // Deal with the timestamp Config
                if (!PageExists("PSIMGPS-Time"))
                {
                    AddPage(new ConfigureTimestampOptionsViewModel(psimGpsDecodeStrategy, "PSIMGPS-Time"));
                }
            }
            else
            {
                if (PageExists("PSIMGPS-Time"))
                {
                    RemovePage(configurationPages.FirstOrDefault(p => p.DisplayName == "PSIMGPS-Time"));
                }
            }

            // Now we access the GapsPtsaDecodeStrategy configurations
            if (gapsPtsaDecodeStrategy != null)
            {
                // Deal with the timestamp Config
                if (!PageExists("GAPS-Time"))
                {
                    // GAPS pages follow the shared PTSA strategy object. They are removed whenever
                    // the last GAPS flag is cleared and the field goes null.
                    AddPage(new ConfigureTimestampOptionsViewModel(gapsPtsaDecodeStrategy, "GAPS-Time"));
                }
                else
                {
                    (GetPage("GAPS-Time") as ConfigureTimestampOptionsViewModel).RefreshUsblPages();
                }

                // Access offset settings if they exist for the Gaps
                if (gapsPtsaDecodeStrategy.UsesOffsets)
                {
                    if (!PageExists("GAPS-Configuration"))
                    {
                        AddPage(new ConfigureUsblOffsetsViewModel(gapsPtsaDecodeStrategy, "GAPS-Configuration"));
                    }
                }
                else
                {
                    if (PageExists("GAPS-Configuration"))
                    {
                        RemovePage(configurationPages.FirstOrDefault(p => p.DisplayName == "GAPS-Configuration"));
                    }
                }
            }
            else
            {
                if (PageExists("GAPS-Time"))
                {
                    RemovePage(configurationPages.FirstOrDefault(p => p.DisplayName == "GAPS-Time"));
                }
                if (PageExists("GAPS-Configuration"))
                {
                    RemovePage(configurationPages.FirstOrDefault(p => p.DisplayName == "GAPS-Configuration"));
                }
            }

            // Now we access the LinkQuestLqfDecodeStrategy configurations
            if (linkQuestLqfDecodeStrategy != null)
            {
                // Deal with the timestamp Config
                if (!PageExists("LQF-Time"))
                {
                    // LQF has only a Time page here; its CRS is edited through the shared Geodesy
                    // page.
                    AddPage(new ConfigureTimestampOptionsViewModel(linkQuestLqfDecodeStrategy, "LQF-Time"));
                }
                else
                {
                    (GetPage("LQF-Time") as ConfigureTimestampOptionsViewModel).RefreshUsblPages();
                }
            }
            else
            {
                if (PageExists("LQF-Time"))
                {
                    RemovePage(configurationPages.FirstOrDefault(p => p.DisplayName == "LQF-Time"));
                }
            }

            // Now we access the LinkQuestTp2DecodeStrategy configurations
            if (linkQuestTp2DecodeStrategy != null)
            {
                // Deal with the timestamp Config
                if (!PageExists("TP2-Time"))
                {
                    AddPage(new ConfigureTimestampOptionsViewModel(linkQuestTp2DecodeStrategy, "TP2-Time"));
                }
                else
                {
                    (GetPage("TP2-Time") as ConfigureTimestampOptionsViewModel).RefreshUsblPages();
                }
                // TP2 always gets an offsets page, without a UsesOffsets test.
                if (!PageExists("TP2-Configuration"))
                {
                    AddPage(new ConfigureUsblOffsetsViewModel(linkQuestTp2DecodeStrategy, "TP2-Configuration"));
                }
            }
            else
            {
                if (PageExists("TP2-Time"))
                {
                    RemovePage(configurationPages.FirstOrDefault(p => p.DisplayName == "TP2-Time"));
                }
                if (PageExists("TP2-Configuration"))
                {
                    RemovePage(configurationPages.FirstOrDefault(p => p.DisplayName == "TP2-Configuration"));
                }
            }

            // Now we access the MHIRovDecodeStrategy configurations
            if (mhiRovDecodeStrategy != null)
            {
                // Deal with the timestamp Config
                if (!PageExists("MHI-ROV"))
                {
                    // The MHI ROV page is a timestamp options page registered under the name
                    // MHI-ROV.
                    AddPage(new ConfigureTimestampOptionsViewModel(mhiRovDecodeStrategy, "MHI-ROV"));
                }
                else
                {
                    (GetPage("MHI-ROV") as ConfigureTimestampOptionsViewModel).RefreshUsblPages();
                }
            }
            else
            {
                if (PageExists("MHI-ROV"))
                {
                    RemovePage(configurationPages.FirstOrDefault(p => p.DisplayName == "MHI-ROV"));
                }
            }

            // Set the configuration page for the output strategy if it's checked
            if (outputStrategy != null)
            {
                // Output gets one page, and an existing one is kept as it is.
                if (!PageExists("Output"))
                {
                    AddPage(new ConfigureOutputViewModel(outputStrategy, "Output"));
                }
                else
                {
                    var configOutputView = (GetPage("Output") as ConfigureOutputViewModel);
                }
            }
            else
            {
                if (PageExists("Output"))
                {
                    RemovePage(configurationPages.FirstOrDefault(s => s.DisplayName == "Output"));
                }
            }

            // Nautronix gets settings, offsets and time pages. Only the Time page is refreshed
            // when it is already present.
            if (nautronixAsciiDecodeStrategy != null)
            {
                if (!PageExists("Nautronix-Settings"))
                {
                    AddPage(new ConfigureNautronixAsciiViewModel(nautronixAsciiDecodeStrategy, "Nautronix-Settings"));
                }
                if (!PageExists("Nautronix-Offsets"))
                {
                    AddPage(new ConfigureUsblOffsetsViewModel(nautronixAsciiDecodeStrategy, "Nautronix-Offsets"));
                }
                if (!PageExists("Nautronix-Time"))
                {
                    AddPage(new ConfigureTimestampOptionsViewModel(nautronixAsciiDecodeStrategy, "Nautronix-Time"));
                }
                else
                {
                    (GetPage("Nautronix-Time") as ConfigureTimestampOptionsViewModel).RefreshUsblPages();
                }
            }
            else
            {
                if (PageExists("Nautronix-Settings"))
                {
                    RemovePage(configurationPages.FirstOrDefault(s => s.DisplayName == "Nautronix-Settings"));
                }
                if (PageExists("Nautronix-Offsets"))
                {
                    RemovePage(configurationPages.FirstOrDefault(p => p.DisplayName == "Nautronix-Offsets"));
                }
                if (PageExists("Nautronix-Time"))
                {
                    RemovePage(configurationPages.FirstOrDefault(p => p.DisplayName == "Nautronix-Time"));
                }
            }

            // PSON USBL gets offsets and time pages, and the time page is refreshed when it is
            // already present.
            if (psonUsblDecodeStrategy != null)
            {
                if (!PageExists("PSONUSBL-Offsets"))
                {
                    AddPage(new ConfigureUsblOffsetsViewModel(psonUsblDecodeStrategy, "PSONUSBL-Offsets"));
                }
                if (!PageExists("PSONUSBL-Time"))
                {
                    AddPage(new ConfigureTimestampOptionsViewModel(psonUsblDecodeStrategy, "PSONUSBL-Time"));
                }
                else
                {
                    (GetPage("PSONUSBL-Time") as ConfigureTimestampOptionsViewModel).RefreshUsblPages();
                }
            }
            else
            {
                if (PageExists("PSONUSBL-Offsets"))
                {
                    RemovePage(configurationPages.FirstOrDefault(p => p.DisplayName == "PSONUSBL-Offsets"));
                }
                if (PageExists("PSONUSBL-Time"))
                {
                    RemovePage(configurationPages.FirstOrDefault(p => p.DisplayName == "PSONUSBL-Time"));
                }
            }

            // This check runs after the Geodesy block, so after each call geodesyStrategy is null
            // unless the Geodesy page is present. Example: checking LBP creates the
            // GeodesyStrategy and adds the page. Unchecking LBP with no other projection message
            // removes the page above and clears the strategy here. The next projection check then
            // starts from its own CRS or from the default.
            if (!PageExists("Geodesy"))
            {
                geodesyStrategy = null;
            }


            // Now we update the ui through the parent props
            NotifyOfPropertyChange(() => CanSelectHipapAscii);
            // The CanSelect properties are computed from the fields and store nothing, so they are
            // announced here after every change. Without these notices, anything bound to them
            // would keep its old value.
            NotifyOfPropertyChange(() => CanSelectHipapBinary);
            NotifyOfPropertyChange(() => CanSelectGaps);
            NotifyOfPropertyChange(() => CanSelectPtsag);
            NotifyOfPropertyChange(() => CanSelectPtsay);
            NotifyOfPropertyChange(() => CanSelectPtsax);
            NotifyOfPropertyChange(() => CanSelectLinkQuest);
            NotifyOfPropertyChange(() => CanSelectLinkQuestLqf);
            NotifyOfPropertyChange(() => CanSelectLinkQuestTp2);
            NotifyOfPropertyChange(() => CanSelectOutput);
            NotifyOfPropertyChange(() => CanSelectNautronix);
            NotifyOfPropertyChange(() => CanSelectMHI);
        }

        /// <summary>
        /// Linear search by DisplayName where the first match wins, so names are the only thing
        /// that tells pages apart.
        /// </summary>
        private bool PageExists(string displayName)
        {
            return configurationPages.FirstOrDefault(p => p.DisplayName == displayName) != null;
        }

        /// <summary>
        /// Returns the first page with that name, or null when there is none. Callers cast the
        /// result with as to the concrete type they registered under that name.
        /// </summary>
        private ConfigurationPageViewModelBase GetPage(string displayName)
        {
            return configurationPages.FirstOrDefault(p => p.DisplayName == displayName);
        }

        /// <summary>
        /// Null is ignored, and any other page is appended. ObservableCollection raises a
        /// collection-changed notice for each add.
        /// </summary>
        private void AddPage(ConfigurationPageViewModelBase page)
        {
            if (page != null)
            {
                configurationPages.Add(page);
            }
        }

        /// <summary>
        /// Takes the FirstOrDefault result directly, so a name with no page gives null, which is
        /// ignored. Remove drops the first item equal to the argument.
        /// </summary>
        private void RemovePage(ConfigurationPageViewModelBase page)
        {
            if (page != null)
            {
                configurationPages.Remove(page);
            }
        }

        /// <summary>
        /// Applies this page's choices to the device in three steps whose order matters. First the
        /// shared CRS is pushed into the projection strategies. Next the device's old strategies
        /// are compared with the new fields to decide on a transport switch. Then every field is
        /// assigned to the device, so unchecked boxes, whose fields are null, remove those
        /// strategies from it.
        /// </summary>
        public override void SaveChanges()
        {
            if (geodesyStrategy != null)
            {
                // Set the projected crs
                if (psimLbpDecodeStrategy != null)
                {
                    // Each projection strategy receives the CRS edited on the Geodesy page. SSB
                    // receives it only while it uses a projected CRS and is cleared otherwise.
                    psimLbpDecodeStrategy.ProjectedCrs = geodesyStrategy.ProjectedCrs;
                }
                if (psimSsbDecodeStrategy != null)
                {
                    if (psimSsbDecodeStrategy.UsesProjectedCrs)
                    {
                        psimSsbDecodeStrategy.ProjectedCrs = geodesyStrategy.ProjectedCrs;
                    }
                    else
                    {
                        psimSsbDecodeStrategy.ProjectedCrs = null;
                    }
                }
                if (psimGpsDecodeStrategy != null)
                {
                    psimGpsDecodeStrategy.ProjectedCrs = geodesyStrategy.ProjectedCrs;
                }
                // GAPS receives the CRS only while PTSAG is set; with PTSAX or PTSAY alone its CRS
                // is left as it is here.
                if (gapsPtsaDecodeStrategy != null && gapsPtsaDecodeStrategy.IsSag)
                {
                    gapsPtsaDecodeStrategy.ProjectedCrs = geodesyStrategy.ProjectedCrs;
                }
                if (linkQuestLqfDecodeStrategy != null)
                {
                    linkQuestLqfDecodeStrategy.ProjectedCrs = geodesyStrategy.ProjectedCrs;
                }
            }

            // Don't switch transport if we've only saved the geodesyStrategy
            bool switchTransport
                = (device.Hpr400DecodeStrategy != null && hpr400DecodeStrategy == null)
                || (device.Hpr400DecodeStrategy == null && hpr400DecodeStrategy != null)
                || (device.MhiRovDecodeStrategy != null && mhiRovDecodeStrategy == null)
                || (device.MhiRovDecodeStrategy == null && mhiRovDecodeStrategy != null);

            // Now we save the new decode strategies to the usblDevice
            device.OutputStrategy = outputStrategy;
            // The device is assigned only after switchTransport is computed, because that test
            // compares the device's previous HPR400 and MHI strategies with the new fields, and
            // after these assignments both sides would match. Example: the device had HPR400 and
            // the box was unchecked, so device.Hpr400DecodeStrategy is non-null while the field is
            // null, and switchTransport is true.
            device.Hpr400DecodeStrategy = hpr400DecodeStrategy;
            device.PsimHrtDecodeStrategy = psimHrtDecodeStrategy;
            device.PsimLbpDecodeStrategy = psimLbpDecodeStrategy;
            device.PsimSsbDecodeStrategy = psimSsbDecodeStrategy;
            device.PsimSnsDecodeStrategy = psimSnsDecodeStrategy;
            device.PsimGpsDecodeStrategy = psimGpsDecodeStrategy;
            device.GapsPtsaDecodeStrategy = gapsPtsaDecodeStrategy;
            device.LinkQuestLqfDecodeStrategy = linkQuestLqfDecodeStrategy;
            device.LinkQuestTp2DecodeStrategy = linkQuestTp2DecodeStrategy;
            device.NautronixAsciiDecodeStrategy = nautronixAsciiDecodeStrategy;
            device.PsonUsblDecodeStrategy = psonUsblDecodeStrategy;
            device.MhiRovDecodeStrategy = mhiRovDecodeStrategy;

            // Only adding or removing HPR400 or MHI triggers a transport switch. Changes to other
            // messages, or swapping one non-null HPR400 instance for another, do not.
            if (switchTransport)
            {
                device.SwitchTransport();
            }
        }

        /// <summary>
        /// Re-runs the Device setter with the current device. That reloads every field from the
        /// device's properties, rebuilds geodesyStrategy and reconciles the page list.
        /// </summary>
        public override void RevertChanges()
        {
            // Reset the properties of this instance to the properties of the device
            Device = device;
        }
    }
}
