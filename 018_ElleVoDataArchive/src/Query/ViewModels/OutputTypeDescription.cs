/*
 * Pairs an OutputType value with its description text; both are set once in the constructor and
 * are read-only after that.
 */
using ElleVo.Common.ViewModel;
using ElleVo.DataArchive.Query.Models;

namespace ElleVo.DataArchive.Query.ViewModels
{
  internal class OutputTypeDescription : BindableObject
  {
    public OutputTypeDescription(OutputType method,
                                 string description)
    {
      Method = method;
      Description = description;
    }

    public OutputType Method
    {
      get;
    }

    public string Description { get; }
  }
}
