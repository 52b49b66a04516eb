namespace ElleVo.Framework.Services
{
    /// <summary>
    /// Holds the instances that parts create at run time and offer to others under a contract
    /// type (a connection registered as a capture control, for example).
    /// </summary>
    public interface IRuntimeRegistry
    {
        /// <summary>
        /// Registers the instance under the contract T.
        /// </summary>
        void AddInstance<T>(T instance) where T : class;

        /// <summary>
        /// Removes the instance from the contract T; one that was never added is ignored.
        /// </summary>
        void RemoveInstance<T>(T instance) where T : class;
    }
}
