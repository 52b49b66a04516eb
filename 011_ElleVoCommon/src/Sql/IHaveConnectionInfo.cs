using System.ComponentModel.Composition;

namespace ElleVo.Common.Sql
{
    /// <summary>
    /// Helpers for database connection info.
    /// </summary>
    public interface IHaveConnectionInfo
    {
        /// <summary>
        /// Sql server name.
        /// </summary>
        string ServerName { get; }

        /// <summary>
        /// Sql username.
        /// </summary>
        string UserName { get; }

        /// <summary>
        /// Sql password.
        /// </summary>
        string Password { get; }

        /// <summary>
        /// True when the 4Dv is using the LocalDB implementation (SQL Express).
        /// </summary>
        bool IsLocalDb { get; }

        /// <summary>
        /// True when Sql server is using integrated security.
        /// </summary>
        bool IntegratedSecurity { get; }
    }
}
