// Stand-in for Caliburn.Micro 3.x: PlatformProvider, access to the current IPlatformProvider.
namespace Caliburn.Micro
{
    /// <summary>Access the current <see cref="IPlatformProvider"/>.</summary>
    public static class PlatformProvider
    {
        private static IPlatformProvider current = new DefaultPlatformProvider();

        /// <summary>Gets or sets the current <see cref="IPlatformProvider"/>.</summary>
        public static IPlatformProvider Current
        {
            get { return current; }
            set { current = value ?? new DefaultPlatformProvider(); }
        }
    }
}
