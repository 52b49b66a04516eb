// Stand-in for Infragistics: a list of model items.
using System.Collections.Generic;

namespace Infragistics.Models.Data;

public class DataCollection<T> : List<T>
{
    public DataCollection()
    {
    }
}
