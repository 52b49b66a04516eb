namespace ElleVo.Framework.Framework
{
    /// <summary>
    /// Hands out read managers for one stored file.
    /// </summary>
    public interface IReadStreamProvider
    {
        IReadStreamManager CreateReadStreamManager();
    }
}
