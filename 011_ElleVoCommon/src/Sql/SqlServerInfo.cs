namespace ElleVo.Common.Sql;

/// <summary>
/// One SQL Server instance found on the network or installed locally (see
/// SqlHelpers.FindServerInstances). All values are kept as the text the discovery returned.
/// </summary>
public class SqlServerInfo
{
    public string ServerName { get; set; }

    public string InstanceName { get; set; }

    public string IsClustered { get; set; }

    public string Version { get; set; }
}
