/*
 * Ways to log in to SQL Server: Windows authentication or a SQL Server login.
 */
using System.ComponentModel.Composition;

namespace ElleVo.Common.Sql
{
    public enum SqlServerAuthentication
    {
        Windows,
        SqlServer,
    }
}
