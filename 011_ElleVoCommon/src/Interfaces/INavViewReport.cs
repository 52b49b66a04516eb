/*
 * A disposable report reached through page navigation. It exposes a title, a page Uri, a view
 * model, and string-keyed dictionaries of data sources and parameters.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.ViewModel;

// ReSharper disable once CheckNamespace
namespace ElleVo.Common.Interfaces
{
    public interface INavViewReport : IDisposable
    {
        string Title { get; }
        Uri Uri { get; }  // Page navigation
        ViewModelBase ViewModelBase { get; }
        Dictionary<string, object> DataSources { get; }
        Dictionary<string, object> Parameters { get; }
    }
}
