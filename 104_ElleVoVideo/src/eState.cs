namespace ElleVo.Video
{
    /// <summary>
    /// Enumeration of available FileProcessor playback states
    /// </summary>
    internal enum eState
    {
        eST_PlayFwd,
        eST_Pause,
        eST_PlayRev,
        eST_StepFwd,
        eST_StepRev
    }
}
