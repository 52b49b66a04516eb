namespace ElleVo.Common.Interfaces
{
    /// <summary>
    /// Marks an object that documents can be filed against (the document service, vehicles and
    /// other objects shown in the selection menus).
    /// </summary>
    public interface IDocumentsProvider
    {
    }
}
