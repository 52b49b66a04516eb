/*
 * A named data path tied to a data source id, serialisable to XML, with a data source check.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.DataArchive.Query.Models
{
  public interface IQueryDataProvider
  {
    string Name { get; set; }
    string Path { get; set; }
    Guid DataSourceId { get; set; }
    XElement ToXElement(XName name);
    void ValidateDataSource();
  }
}
