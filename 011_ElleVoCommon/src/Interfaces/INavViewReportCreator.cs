// ReSharper disable once CheckNamespace
namespace ElleVo.Common.Interfaces
{
    /// <summary>
    /// A named and described factory whose CreateReport returns an INavViewReport.
    /// </summary>
    public interface INavViewReportCreator
    {
        string Name { get; }
        string Description { get; }
        INavViewReport CreateReport();
    }
}
