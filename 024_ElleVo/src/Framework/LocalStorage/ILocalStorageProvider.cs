namespace ElleVo.Framework.LocalStorage
{
    /// <summary>
    /// Gives the modules a key/value store for settings of this installation (not of the project),
    /// such as the last schema file used or an export resolution.
    /// </summary>
    public interface ILocalStorageProvider
    {
        LocalStorage ApplicationLocalStorage { get; }
    }
}
