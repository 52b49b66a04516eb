/*
 * Drives the Zupt configuration dialog, which edits two things. One is a copy of the device's
 * ZuptConfig, whose message type is committed through ApplyConfig. The other is the current decode
 * strategy's own editor, whose changes Ok and Apply save. Both are built from the device in
 * OnInitialize and rebuilt after ApplyConfig, so a message-type change also brings in the new
 * strategy's editor.
 */
using System;

using Caliburn.Micro;

using ElleVo.Framework.Results;

namespace ElleVo.IO.Zupt.ViewModels;

class ConfigureViewModel : Screen
{
    private ConfigureDecodeStrategyViewModel? decodeStrategyViewModel;

    public ConfigureViewModel(ZuptDevice device)
    {
        DisplayName = "Configure Zupt";
        Device = device;
        MessageTypeOptions = new BindableCollection<Tuple<MessageDataType, string>>(ZuptConfig.MessageTypeOptions);
    }

    public ZuptDevice Device { get; }
    public ZuptConfig Config { get; private set; }
    public BindableCollection<Tuple<MessageDataType, string>> MessageTypeOptions { get; }
    
    public MessageDataType SelectedMessageType
    {
        get => Config.MessageDataType;
        set
        {
            Config.MessageDataType = value;
            // Only CanApplyConfig is notified, because the new type reaches the device only when
            // ApplyConfig runs.
            NotifyOfPropertyChange(nameof(CanApplyConfig));
        }
    }

    public ConfigureDecodeStrategyViewModel? DecodeStrategyViewModel
    {
        get => decodeStrategyViewModel;
        set
        {
            decodeStrategyViewModel = value;
            NotifyOfPropertyChange(nameof(DecodeStrategyViewModel));
        }
    }
    
    protected override void OnInitialize()
    {
        UpdateFromModel();
        base.OnInitialize();
    }

    private void UpdateFromModel()
    {
        Config = new ZuptConfig(Device.Config);
        DecodeStrategyViewModel = Device.DecodeStrategy!.CreateConfigureViewModel();
    }

    public void ApplyConfig()
    {
        Device.UpdateConfig(Config);
        UpdateFromModel();
    }

    /// <summary>
    /// Compares the edited copy with the device's config by value, so Apply is enabled only while
    /// they differ.
    /// </summary>
    public bool CanApplyConfig => !Config.Equals(Device.Config);

    public void Ok()
    {
        // The device is notified only when the strategy editor reports changes, so Ok without
        // edits just closes.
        if (DecodeStrategyViewModel!.HasChanges())
        {
            DecodeStrategyViewModel.SaveChanges();
            Device.NotifyConfigurationChanged();    
        }
        TryClose();
    }

    public void Apply()
    {
        if (DecodeStrategyViewModel!.HasChanges())
        {
            DecodeStrategyViewModel.SaveChanges();
            Device.NotifyConfigurationChanged(); 
        }
    }

    public void Cancel()
    {
        TryClose();
    }

}
