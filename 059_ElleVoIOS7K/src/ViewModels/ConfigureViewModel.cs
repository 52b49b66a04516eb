/*
 * Exposes the two stream flags of a Config for binding in a dialog and writes edits straight into
 * that object. Ok closes the dialog with a true result. MainViewModel passes in a copy, so a
 * cancelled dialog leaves the device's settings as they were.
 */
using Caliburn.Micro;
using ElleVo.IO.S7K.Models;

namespace ElleVo.IO.S7K.ViewModels;

internal class ConfigureViewModel : Screen
{
    public ConfigureViewModel(Config config)
    {
        DisplayName = "S7K Configuration";
        Config = config;
    }

    public Config Config { get; private set; }

    public bool WaterColumnEnabled
    {
        get => Config.WaterColumnEnabled;
        set => Config.WaterColumnEnabled = value;
    }

    public bool SnippetsEnabled
    {
        get => Config.SnippetsEnabled;
        set => Config.SnippetsEnabled = value;
    }

    public void Ok()
    {
        TryClose(true);
    }
}
