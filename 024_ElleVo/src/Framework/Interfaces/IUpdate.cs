namespace ElleVo.Framework
{
    /// <summary>
    /// Something that is updated periodically.
    /// </summary>
    public interface IUpdate
    {
        void StartPeriodic();

        void StopPeriodic();

        void Update();
    }
}
