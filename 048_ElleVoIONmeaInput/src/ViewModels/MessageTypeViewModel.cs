/*
 * Builds the dialog page where the user picks which NMEA message types the NmeaInput device
 * decodes. The constructor creates a fixed catalogue of MessageTypeItem entries. Each entry pairs
 * a display name with a factory for its decoding strategy, a factory for its settings page and the
 * shared page collection, plus a visibility flag taken from the static NmeaInputMessageMask or set
 * to true. A copy sorted by name is exposed for binding, and UpdateFromModel loads the device's
 * current strategies into it. SaveChanges sends the strategies held by the items back to the
 * device, and RevertChanges reloads them from the device.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.IO.NmeaInput.LocalizedResources;
using ElleVo.IO.NmeaInput.Models;
using ElleVo.IO.NmeaInput.Telegrams;

namespace ElleVo.IO.NmeaInput.ViewModels
{
    /// <summary>
    /// Provides support for changing the kind of messages that are decoded and what decoding steps are used for
    /// decoding.
    /// </summary>
    public class MessageTypeViewModel : ConfigurationPageViewModelBase
    {
        /// <summary>
        /// Page collection owned by the hosting dialog, passed in by the caller and handed to every
        /// item, so a settings page built for a message type can appear beside this page.
        /// </summary>
        private readonly ObservableCollection<ConfigurationPageViewModelBase> configurationPages;
        
        /// <summary>
        /// Items in construction order. The bound MessageTypeItems collection holds these same
        /// instances in name order, so SaveChanges can read the selection from this list.
        /// </summary>
        private readonly List<MessageTypeItem> messageTypeItems;

        /// <summary>
        /// Constructs an instance of <see cref="MessageTypeViewModel"/>.
        /// </summary>
        /// <param name="device">The underlying <see cref="NmeaInput"/> device.</param>
        /// <param name="pages">The config pages.</param>
        public MessageTypeViewModel(NmeaInput device, ObservableCollection<ConfigurationPageViewModelBase> pages) 
            : base(DialogButtons.OkCancel)
        {
            DisplayName = Strings.NmeaMessageType;
            this.configurationPages = pages;
            // Device must be set before the item list is built, because the 1 PPS entry calls
            // IsSerialDevice during construction and that reads Device.IoStrategy.
            Device = device;
       
            // Each entry's factory lambdas read Device through this instance only when they are
            // invoked, not when the list is built. Visibility for most standard sentences comes
            // from the matching NmeaMessageFormat flag in the static mask. Entries given a literal
            // true are visible whatever the mask holds. For example, if the mask lacks GGA, the
            // "$--GGA" item is built hidden, while "$--DBT" is always visible. The ROV page takes
            // no name argument, and the 1 PPS page receives this view model itself rather than a
            // name.
            messageTypeItems = new List<MessageTypeItem>
            {
                new MessageTypeItem<NmeaHdtStrategy>("$--HDT",
                    () => new NmeaHdtStrategy(Device),
                    o => new ConfigureHdtViewModel(o, "$--HDT"),
                    configurationPages, NmeaInput.NmeaInputMessageMask.HasFlag(NmeaMessageFormat.HDT)),
                new MessageTypeItem<NmeaGgaStrategy>("$--GGA",
                    () => new NmeaGgaStrategy(Device),
                    o => new ConfigurePositionViewModel(o, "$--GGA"),
                    configurationPages, NmeaInput.NmeaInputMessageMask.HasFlag(NmeaMessageFormat.GGA)),
                new MessageTypeItem<NmeaGllStrategy>("$--GLL",
                    () => new NmeaGllStrategy(Device),
                    o => new ConfigurePositionViewModel(o, "$--GLL"),
                    configurationPages, NmeaInput.NmeaInputMessageMask.HasFlag(NmeaMessageFormat.GLL)),
                new MessageTypeItem<NmeaRmcStrategy>("$--RMC",
                    () => new NmeaRmcStrategy(Device),
                    o => new ConfigurePositionViewModel(o, "$--RMC"),
                    configurationPages, NmeaInput.NmeaInputMessageMask.HasFlag(NmeaMessageFormat.RMC)),
                new MessageTypeItem<NmeaRovStrategy>("$--ROV",
                    () => new NmeaRovStrategy(Device),
                    o => new ConfigureRovViewModel(o),
                    configurationPages, NmeaInput.NmeaInputMessageMask.HasFlag(NmeaMessageFormat.ROV)),
                new MessageTypeItem<NmeaSonDepStrategy>("$--SONDEP",
                    () => new NmeaSonDepStrategy(Device),
                    o => new ConfigureNmeaViewModel(o, "$--SONDEP"),
                    configurationPages, NmeaInput.NmeaInputMessageMask.HasFlag(NmeaMessageFormat.SONDEP)),
                new MessageTypeItem<NmeaThsStrategy>("$--THS",
                    () => new NmeaThsStrategy(Device),
                    o => new ConfigureNmeaViewModel(o, "$--THS"),
                    configurationPages, NmeaInput.NmeaInputMessageMask.HasFlag(NmeaMessageFormat.THS)),
                new MessageTypeItem<NmeaVtgStrategy>("$--VTG",
                    () => new NmeaVtgStrategy(Device),
                    o => new ConfigureNmeaViewModel(o, "$--VTG"),
                    configurationPages, NmeaInput.NmeaInputMessageMask.HasFlag(NmeaMessageFormat.VTG)),
                new MessageTypeItem<NmeaZdaStrategy>("$--ZDA",
                    () => new NmeaZdaStrategy(Device),
                    o => new ConfigureNmeaViewModel(o, "$--ZDA"),
                    configurationPages, NmeaInput.NmeaInputMessageMask.HasFlag(NmeaMessageFormat.ZDA)),
                new MessageTypeItem<NmeaPtnlAvrStrategy>("$PTNL,AVR",
                    () => new NmeaPtnlAvrStrategy(Device),
                    o => new ConfigurePtnlAvrViewModel(o, "$PTNL,AVR"),
                    configurationPages, NmeaInput.NmeaInputMessageMask.HasFlag(NmeaMessageFormat.PTNL)),
                new MessageTypeItem<NmeaGrsStrategy>("$--GRS",
                    () => new NmeaGrsStrategy(Device),
                    o => new ConfigureNmeaViewModel(o, "$--GRS"),
                    configurationPages, NmeaInput.NmeaInputMessageMask.HasFlag(NmeaMessageFormat.GRS)),
                new MessageTypeItem<NmeaGsaStrategy>("$--GSA",
                    () => new NmeaGsaStrategy(Device),
                    o => new ConfigureNmeaViewModel(o, "$--GSA"),
                    configurationPages, NmeaInput.NmeaInputMessageMask.HasFlag(NmeaMessageFormat.GSA)),
                new MessageTypeItem<NmeaGsvStrategy>("$--GSV",
                    () => new NmeaGsvStrategy(Device),
                    o => new ConfigureNmeaViewModel(o, "$--GSV"),
                    configurationPages, NmeaInput.NmeaInputMessageMask.HasFlag(NmeaMessageFormat.GSV)),
                new MessageTypeItem<NmeaGstStrategy>("$--GST",
                    () => new NmeaGstStrategy(Device),
                    o => new ConfigureNmeaViewModel(o, "$--GST"),
                    configurationPages, NmeaInput.NmeaInputMessageMask.HasFlag(NmeaMessageFormat.GST)),
                new MessageTypeItem<PsonNavStrategy>("$PSONNAV",
                    () => new PsonNavStrategy(Device),
                    o => new ConfigurePsonNavViewModel(o, "$PSONNAV"),
                    configurationPages, NmeaInput.NmeaInputMessageMask.HasFlag(NmeaMessageFormat.PSONNAV)),
                new MessageTypeItem<PsxnStrategy>("$PSXN",
                    () => new PsxnStrategy(Device),
                    o => new ConfigurePsxnViewModel(o, "$PSXN"),
                    configurationPages, NmeaInput.NmeaInputMessageMask.HasFlag(NmeaMessageFormat.PSXN)),
                new MessageTypeItem<AisStrategy>("!AIVDM",
                    () => new AisStrategy(Device),
                    o => new ConfigureNmeaViewModel(o, "!AIVDM"),
                    configurationPages, NmeaInput.NmeaInputMessageMask.HasFlag(NmeaMessageFormat.AIS)), 
                new MessageTypeItem<NmeaHevStrategy>("$--HEV",
                    () => new NmeaHevStrategy(Device),
                    o => new ConfigureNmeaViewModel(o, "$--HEV"),
                    configurationPages, true),
                new MessageTypeItem<NmeaPsatHprStrategy>("$PSAT,HPR",
                    () => new NmeaPsatHprStrategy(Device),
                    o => new ConfigureTimeStampedNmeaViewModel(o, "$PSAT,HPR"),
                    configurationPages, true),
                new MessageTypeItem<NmeaHprStrategy>("$--HPR",
                    () => new NmeaHprStrategy(Device),
                    o => new ConfigureNmeaViewModel(o, "$--HPR"),
                    configurationPages, true),
                new MessageTypeItem<NmeaDbtStrategy>("$--DBT",
                    () => new NmeaDbtStrategy(Device),
                    o => new ConfigureNmeaViewModel(o, "$--DBT"),
                    configurationPages, true),
                new MessageTypeItem<NmeaDptStrategy>("$--DPT",
                    () => new NmeaDptStrategy(Device),
                    o => new ConfigureNmeaViewModel(o, "$--DPT"),
                    configurationPages, true),
                new MessageTypeItem<NmeaDbsStrategy>("$--DBS",
                    () => new NmeaDbsStrategy(Device),
                    o => new ConfigureNmeaViewModel(o, "$--DBS"),
                    configurationPages, true),
                new MessageTypeItem<PashrStrategy>("$PASHR",
                    () => new PashrStrategy(Device),
                    o => new ConfigureTimeStampedNmeaViewModel(o, "$PASHR"),
                    configurationPages, true),
                new MessageTypeItem<NmeaCydarixStrategy>("$WIMWV",
                    () => new NmeaCydarixStrategy(Device),
                    o => new ConfigureNmeaViewModel(o, "$WIMWV"),
                    configurationPages, true),
                new MessageTypeItem<NmeaMwdStrategy>("$WIMWD",
                    () => new NmeaMwdStrategy(Device),
                    o => new ConfigureNmeaViewModel(o, "$WIMWD"),
                    configurationPages, true),
                new MessageTypeItem<NmeaMdaStrategy>("$WIMDA",
                    () => new NmeaMdaStrategy(Device),
                    o => new ConfigureNmeaViewModel(o, "$WIMDA"),
                    configurationPages, true),
                new MessageTypeItem<NmeaDwaStrategy>("$PDWA",
                    () => new NmeaDwaStrategy(Device),
                    o => new ConfigureDwaViewModel(o, "$PDWA"),
                    configurationPages, true),
                new MessageTypeItem<NmeaVbwStrategy>("$--VBW",
                    () => new NmeaVbwStrategy(Device),
                    o => new ConfigureNmeaViewModel(o, "$--VBW"),
                    configurationPages, true),
                new MessageTypeItem<NmeaDruStrategy>("$--DRU",
                    () => new NmeaDruStrategy(Device),
                    o => new ConfigureNmeaViewModel(o, "$--DRU"),
                    configurationPages, true),
                new MessageTypeItem<NmeaVdrStrategy>("$--VDR",
                    () => new NmeaVdrStrategy(Device),
                    o => new ConfigureNmeaViewModel(o, "$--VDR"),
                    configurationPages, true),
                new MessageTypeItem<NmeaVhwStrategy>("$--VHW",
                    () => new NmeaVhwStrategy(Device),
                    o => new ConfigureNmeaViewModel(o, "$--VHW"),
                    configurationPages, true),
                new MessageTypeItem<NmeaOnePpsStrategy>("1 PPS",
                    () => new NmeaOnePpsStrategy(Device),
                    o => new ConfigureOnePpsViewModel(o, this),
                    configurationPages, NmeaInput.NmeaInputMessageMask.HasFlag(NmeaMessageFormat.PPS) && IsSerialDevice), 
            };
            
            // Sorted with the default string comparer on DisplayName for display. Sorting creates
            // a new collection but not new items, so selection changes made through the UI are
            // visible in messageTypeItems.
            MessageTypeItems = new BindableCollection<MessageTypeItem>(messageTypeItems.OrderBy(i => i.DisplayName));
            
            // Must run after MessageTypeItems is assigned, because UpdateFromModel searches that
            // collection for the item that matches each device strategy.
            UpdateFromModel();
        }

        /// <summary>
        /// Adds a settings page to the shared dialog collection.
        /// </summary>
        private void AddPage(ConfigurationPageViewModelBase page)
        {
            // A null page is ignored, so a message type with no settings page does not add an
            // entry.
            if (page != null)
                configurationPages.Add(page);
        }

        /// <summary>
        /// Removes a settings page from the shared dialog collection.
        /// </summary>
        private void RemovePage(ConfigurationPageViewModelBase page)
        {
            // A null page is ignored here as well, matching AddPage.
            if (page != null)
                configurationPages.Remove(page);
        }

        /// <summary>
        /// Gets a reference to the underlying <see cref="NmeaInput"/> device.
        /// </summary>
        public NmeaInput Device { get; }
        
        /// <summary>
        /// Gets a reference to the underlying strategies for the <see cref="NmeaInput"/> device.
        /// </summary>
        public BindableCollection<MessageTypeItem> MessageTypeItems { get; }
        
        /// <summary>
        /// Gets whether or not the underlying NMEA telegram IO device is a serial port.
        /// </summary>
        public bool IsSerialDevice => Device.IoStrategy.IOChannel is IODevice.IO.SerialIOChannel;
        
        /// <summary>
        /// Attempts to determine whether the specified NMEA message is available.  This might not be true if
        /// the message type is not visible for the <see cref="NmeaInput"/> device.
        /// </summary>
        /// <returns><c>true</c> if the message type is available to be chosen (enabled); otherwise <c>false</c>.</returns>
        public bool IsTypeEnabled<T>()
            where T : NmeaStrategy
        {
            // Looks up the item whose StrategyType is exactly T; subclasses do not match. It
            // returns false when no item exists for T or when that item is hidden. For example,
            // IsTypeEnabled<NmeaOnePpsStrategy>() returns false on a non-serial channel, because
            // that item was built with visibility false.
            return MessageTypeItems.FirstOrDefault(i => i.StrategyType == typeof(T))?.IsVisible ?? false;
        }

        /// <summary>
        /// Updates the config view from the <see cref="NmeaInput"/> device.
        /// </summary>
        public void UpdateFromModel()
        {
            // Walks the strategies the device currently decodes with and attaches each one to its
            // item, so the page shows the device's live configuration.
            foreach (var strategy in Device.DecodeStrategies)
            {
                // Matches on the strategy's runtime type exactly. A device strategy whose type has
                // no catalogue entry finds no item and is skipped.
                var item = MessageTypeItems.FirstOrDefault(i => i.StrategyType == strategy.GetType());
                // Hidden items are not given a strategy, so a strategy the mask disables is not
                // shown. SaveChanges will also not send it back unless the item already holds one.
                if (item != null && item.IsVisible)
                    item.WithStrategy(strategy);
            }
        }
        
        #region Overrides of ConfigurationPageViewModelBase

        /// <inheritdoc />
        public override void SaveChanges()
        {
            // Only items that currently hold a strategy are included, in construction order rather
            // than display order. If no item holds one, the device receives an empty sequence.
            Device.UpdateStrategies(messageTypeItems.Where(i => i.NmeaStrategy != null).Select(i => i.NmeaStrategy));
        }

        /// <inheritdoc />
        public override void RevertChanges()
        {
            // Reloads from the device. This relies on UpdateFromModel pushing the device's stored
            // strategies back into the matching visible items.
            UpdateFromModel();
        }

        /// <inheritdoc />
        public override bool IsValid()
        {
            // This page has no checks of its own, so it never blocks the dialog from accepting.
            return true;
        }

        #endregion
    }
}
