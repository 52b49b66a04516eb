namespace ElleVo.Configuration.License
{
    /// <summary>
    /// The licence holder, as the licence manager reports it.
    /// </summary>
    public class CustomerData
    {
    }
}
