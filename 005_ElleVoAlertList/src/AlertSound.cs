namespace ElleVo.AlertList
{
    /// <summary>
    /// Sound played for alerts: None is silent, Alarm plays the bundled wav files and the rest
    /// name the Windows system sound of the same name.
    /// </summary>
    public enum AlertSound
    {
        None,
        Alarm,
        Asterisk,
        Beep,
        Exclamation,
        Hand,
        Question
    }
}
